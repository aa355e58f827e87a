/*
 * Maps positions into NGUI space. A world point goes through the game camera to screen space and
 * back out through the 2D UI camera, and a transform's position is summed from local offsets up to
 * its UIRoot.
 */
using UnityEngine;

public static class CameraUtil 
{
	public static Vector3 GameToNgui2dPoint(Vector3 position)
	{
        Vector3 screenPos = scr_GOList.Instance.GetGameCamera().GetComponent<Camera>().WorldToScreenPoint(position);

        return scr_GOList.Instance.uiCamera2d.GetComponent<Camera>().ScreenToWorldPoint(screenPos);
    }

	public static Vector3 GetNguiWorldPosition(Transform transform)
	{
		var pos = transform.localPosition;
		// The transform needs a UIRoot ancestor, and the root's own offset is left out. Parent
		// rotation and scale are not applied, so (10,0,0) under a panel at (5,5,0) gives (15,5,0).
		for (var parent = transform.parent; parent.GetComponent<UIRoot>() == null; parent = parent.parent)
		{
			pos += parent.localPosition;
		}
		return pos;
	}
}
