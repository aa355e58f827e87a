/*
 * Converts between screen pixels and a centred UI space that is always 1536 units tall and as wide
 * as the aspect ratio allows. It also gives a signed horizontal angle between two vectors, snaps a
 * point to the nearest pathfinding node, and offers coroutine waits that run in unscaled time or
 * in the avatar's time. The UI size is computed lazily and recomputed by OnResolutionChange.
 */
using System.Collections;
using Pathfinding;
using UnityEngine;

namespace LoF
{

    public class Utils {

        private static bool _Initialized = false;
        private static Vector2 _NGUIScreen;
        /// <summary>
        /// The size is computed on first read, so callers get a valid value even if
        /// OnResolutionChange was never called.
        /// </summary>
        public static Vector2 nguiScreen { get { if (!_Initialized) OnResolutionChange();  return _NGUIScreen;}}

        public static float NguiToScreenRatio
        {
            get { return Screen.height / nguiScreen.y; }
        }

        public static float ScreenToNguiRatio
        {
            get { return nguiScreen.y / Screen.height; }
        }

        public static void OnResolutionChange()
        {
            _Initialized = true;
            // The height is fixed and the width follows the aspect ratio: at 1920x1080 the width
            // is 1536*1920/1080, about 2730.7.
            _NGUIScreen = new Vector2(1536f * Screen.width / Screen.height, 1536f);

            if(scr_PanelManager.Instance!=null)
                scr_PanelManager.Instance.RefreshScreenSize();
        }

        public static Vector2 NGUIToScreenPos(Vector2 nguiPos)
        {
            // UI positions are centred while screen positions start at the bottom-left, so half
            // the UI size is added before scaling. At a screen height of 1080 the ratio is
            // 1080/1536, about 0.703.
            nguiPos += nguiScreen * 0.5f;
            nguiPos *= NguiToScreenRatio;
            return nguiPos;
        }

        public static Vector2 ScreenPosToNGUI(Vector2 screenPos)
        {
            // This runs NGUIToScreenPos in reverse: it scales first, then moves the origin back to
            // the centre.
            screenPos *= ScreenToNguiRatio;
            screenPos -= nguiScreen * 0.5f;
            return screenPos;
        }

        public static float GetHorizontalAngle(Vector3 forward, Vector3 direction)
        {
            // Remove vertical component
            direction.y = 0;

            // Normalized (horizontal only) direction
            direction = direction.normalized;

            // Find angle from 2 normalized direction (don't even need a Vector3.Angle call here!)
            float forwardAngle = Mathf.Acos(Mathf.Clamp(Vector3.Dot(forward, direction), -1f, 1f)) * Mathf.Rad2Deg;

            // The dot product is a commutative operation, thus the sign of the angle is still
            // ambiguous. Let's find it with a cross product
            float sign = Vector3.Cross(forward, direction).y > 0 ? 1f : -1f;

            // When the cross product's y is zero, as for a direction parallel to forward, the
            // negative sign is used, so a direction straight behind gives -180.
            forwardAngle *= sign > 0 ? 1 : -1;

            return forwardAngle;
        }

        public static Vector3 FindNearestGround(Vector3 pos)
        {
            if (AstarPath.active)
            {
                NNConstraint contrainte = new NNConstraint();
                // A mask of 1 limits the nearest-node search to the first graph.
                contrainte.graphMask = 1;

                NNInfo info = AstarPath.active.GetNearest(pos, contrainte);
                if (info.node != null)
                    return info.clampedPosition;
            }
            // The input is returned unchanged when no pathfinder is active or no node was found.
            return pos;
        }

        public static Coroutine WaitForSecondsUnscaled(float seconds)
        {
            // The wait runs on the game manager, so it stops if that object is disabled or
            // destroyed.
            return scr_GameManager.Instance.StartCoroutine(WaitForSecondsUnscaledCo(seconds));
        }

        static IEnumerator WaitForSecondsUnscaledCo(float seconds)
        {
            float timer = 0;
            while(timer < seconds)
            {
                yield return null;
                // Real frame time is scaled by the debug ratio, so the wait keeps advancing when
                // Time.timeScale is zero; the first frame is yielded before anything is counted.
                timer += Time.unscaledDeltaTime * scr_DevManager.Instance.debugTimeRatio;
            }
        }

        public static Coroutine WaitForSecondsAvatarTime(float seconds)
        {
            return scr_GameManager.Instance.StartCoroutine(WaitForSecondsAvatarTimeCo(seconds));
        }

        static IEnumerator WaitForSecondsAvatarTimeCo(float seconds)
        {
            float timer = 0;
            while (timer < seconds)
            {
                yield return null;
                // The avatar's ratio is queried again each frame, so changes to it during the wait
                // take effect at once.
                timer += Time.deltaTime * scr_GOList.Instance.GetCurrentAvatarScript().GetReverseTimeRatio();
            }
        }


    }
}
