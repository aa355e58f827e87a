/*
 * Moves the main camera along a Bezier path for a scripted camera event, from wherever the camera
 * is when the event starts, through the waypoints in steps, over totalTime seconds, while turning
 * it toward lookAt. StartCamEvent records the start time, position and forward vector, sets
 * panel-manager and camera flags, and can freeze the avatar, hide the UI or schedule a fade.
 * Update then repositions and rotates the camera each frame until the path ends, when StopCamEvent
 * runs unless stopByScript is set. A first step marked isFakePoint is skipped by the path and only
 * serves as the start point of the editor gizmo preview.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

[System.Serializable]
public class CameraEvent_Steps {

    /// <summary>
    /// Scene object whose position is used as a Bezier point.
    /// </summary>
    public GameObject movementWaypoint;
    /// <summary>
    /// Only meaningful on steps[0]: GetStep and GetStepCount then skip that entry.
    /// </summary>
    public bool isFakePoint;
}

public class scr_CameraEvent : MonoBehaviour {

    public bool activateByScript;       //Is the event triggered by the animator (or others scripts) instead of by script TriggerCameraEvent
    public bool stopByScript;           //Don't stop the camera at the end of the CamEvent, and leave it to  some other script to stop it by calling scr_CameraEvent.StopCamEvent()
    public bool freezeAvatar;
    public bool hideUI;
    public bool finishOnTable;

    [Header("Camera Rotation")]
    public GameObject lookAt;
    public bool smoothCameraRotation;
    public float smoothCameraRotationDelay;
    public Color lookAtColor = Color.black;

    [Header("Fade on end")]
    public bool fadeToBlack;
    public float delaiBeforeFadeToBlack;

    [Header("Movement Curve")]
    public bool dontUseCurve;

    /// <summary>
    /// Set by StartCamEvent and cleared by StopCamEvent; while false, GetCurrentTime reads
    /// _TestTimer instead of the clock.
    /// </summary>
    bool _Active;
    float _MovementSpeed;
    Camera _MainCamera;
    float _StartTime;
    /// <summary>
    /// Camera position captured at start; it is the first Bezier point, and the editor preview
    /// overwrites it.
    /// </summary>
    Vector3 _InitialPos;

    /// <summary>
    /// When steps has two or three usable entries, the path bends toward the middle points without
    /// passing through them; it ends exactly on the last one.
    /// </summary>
    [HideInInspector]
    public CameraEvent_Steps[] steps; // list of waypoints

    [HideInInspector]
    public bool _ShowSteps;

    [HideInInspector]
    public bool _ShowTriggerOptions;

    [HideInInspector]
    public bool _ShowParams;

    Vector3 _InitialCamForward;
    /// <summary>
    /// Sample time used by the gizmo preview in place of elapsed time.
    /// </summary>
    float _TestTimer;
    /// <summary>
    /// Number of samples the preview draws, giving one fewer line segment.
    /// </summary>
    int _TestPrecision = 50;

    public Color wayPointColor = Color.blue;
    public Color fakeCamColor = Color.yellow;
    public float cameraRotationRatio = 1.0f;

    /// <summary>
    /// Full path duration in seconds, also the cap on the rotation blend time.
    /// </summary>
    [HideInInspector]
    public float totalTime = 1.4f;
    public  AnimationCurve rotationCurve = AnimationCurve.EaseInOut(0, 0, 1, 1);
    public  AnimationCurve movementCurve = AnimationCurve.Linear (0, 0, 1, 1);



    // Use this for initialization
    void Start () {
        _MainCamera = scr_GOList.Instance.cameraScript.MyCamera;
        _Active = false;
	}
	
	// Update is called once per frame
	void  Update () {       
	    if (_Active)
        {
            _MainCamera.transform.position = CalculateBezier();
            SetCamRot();
        }
	}

    void SetCamRot()
    {
        if (smoothCameraRotation)
        {
            Vector3 wantedForward = (lookAt.transform.position - _MainCamera.transform.position);
            wantedForward = wantedForward.normalized;

            // Ratio
            float t = (Time.time - _StartTime) / Mathf.Min(this.totalTime, this.smoothCameraRotationDelay);
            t = Mathf.Clamp01(t);
                     
            // Vector3.Lerp clamps t to 0..1, so a ratio above 1 makes the camera reach the wanted
            // direction sooner.
            t *= this.cameraRotationRatio;
            t = rotationCurve.Evaluate(t);

            Vector3 nextForward = Vector3.Lerp(_InitialCamForward, wantedForward, t);
            _MainCamera.transform.forward = nextForward;
        }

        else
            _MainCamera.transform.LookAt(lookAt.transform);
    }



    


    Vector3 CalculateBezier()
    {
        float t = GetCurrentTime() / GetTotalTime();
        // Ends slightly before 1 so the last frame snaps exactly to the final waypoint.
        if (t >= 0.999f)
        {
            if (!stopByScript)
                StopCamEvent();

            return steps[steps.Length - 1].movementWaypoint.transform.position;
        }

        t = Mathf.Clamp01(t);

        if (dontUseCurve)
        {
            // Ease-out without a curve asset: t = 0.5 becomes 1 - 0.25 = 0.75.
            t = 1 - Mathf.Pow(1 - t, 2);
        }
        else
            t = movementCurve.Evaluate(t);

        t = Mathf.Clamp01(t);

        int n = GetStepCount();

        if (n == 0)
            return _InitialPos;

        if (n == 1)
            return CalculateLine(t);

        // Quadratic Bezier; at t = 0.5 the weights are 0.25, 0.5, 0.25.
        if (n == 2)
            return Calculate3Bezier(t);

        // Cubic Bezier; at t = 0.5 the weights are 0.125, 0.375, 0.375, 0.125.
        if (n == 3)
            return Calculate4Bezier(t);

        return CleverMath.CalculateBezier(t, GetBezierPoints());
    }

    Vector3 CalculateLine (float t)
    {
        return Vector3.Lerp(_InitialPos, GetStep(0).movementWaypoint.transform.position, t);
    }

    Vector3 Calculate3Bezier (float t)
    {
        float tt = t * t;
        float u = 1 - t;
        float uu = u * u;

        Vector3 _t = uu * _InitialPos;
        _t += 2 * u * t * GetStep(0).movementWaypoint.transform.position;
        _t += tt * GetStep(1).movementWaypoint.transform.position;
        return _t;
    }

    Vector3 Calculate4Bezier(float t)
    {
        float tt = t * t;
        float u = 1 - t;
        float uru = u * u;
        float ruruu = uru * u;

        Vector3 _t = ruruu * _InitialPos;
        _t += 3 * uru * t * GetStep(0).movementWaypoint.transform.position;
        _t += 3 * u * tt * GetStep(1).movementWaypoint.transform.position;
        _t += t * tt * GetStep(2).movementWaypoint.transform.position;
        return _t;
    }

    /// <summary>
    /// Builds n + 1 control points with the starting position first, for the general Bezier of four
    /// or more steps.
    /// </summary>
    Vector3[] GetBezierPoints()
    {
        int n = GetStepCount();
        Vector3[] bp = new Vector3[n + 1];

        bp[0] = _InitialPos;

        for (int i = 0; i < n; ++i)
            bp[i + 1] = GetStep(i).movementWaypoint.transform.position;

        return bp;
    }

    float GetCurrentTime()
    {
        if (_Active)
            return (Time.time - _StartTime);
        else
            return _TestTimer;
    }

    float GetTotalTime()
    {
        return totalTime; 
    }

    CameraEvent_Steps GetStep(int index)
    {
        // E.g. steps of length 3 with a fake first entry: index 0 reads steps[1], and GetStepCount
        // returns 2.
        if (steps[0].isFakePoint)
            index++;
        return steps[index];
    }

    int GetStepCount()
    {
        int c = steps.Length;
        if (steps.Length == 0)
            return 0;
        if (steps[0].isFakePoint)
            c--;

        return c;
    }

    public void StartCamEvent()
    {
        // Set before the _Active guard in StopCamEvent can clear them.
        scr_PanelManager.Instance.OnCameraEvent = true;
        scr_PanelManager.Instance.onEnteringTable = true;
        _Active = true;
        _StartTime = Time.time;
        _InitialPos = _MainCamera.transform.position;
        _InitialCamForward = _MainCamera.transform.forward;

        if (freezeAvatar)
        {
            scr_GOList.Instance.GetCurrentAvatarScript().ResetPowers();
            scr_GOList.Instance.GetCurrentAvatarScript().PauseControls(true , true);
            scr_GOList.Instance.GetCurrentAvatarScript().StopPeskyPowerForNow();
        }
        if (hideUI)
        {
            scr_PanelManager.Instance.HideGamePlayUIPanel(false);
        }

        scr_CameraScript cam = scr_GOList.Instance.GetCameraScript();
        cam.CameraState = LoF.camStateEnum.onCutScene;
        cam.cursor.SetCursor(scr_Cursor.CursorType.Hidden);
        scr_UserInput.Instance.ResetFreeCursorPosition();

        if (fadeToBlack)
            StartCoroutine(StartFade());
    }

    /// <summary>
    /// OnCameraEvent is cleared even when the event is not active, so a repeated call only resets
    /// that flag.
    /// </summary>
    public void StopCamEvent()
    {
        scr_PanelManager.Instance.OnCameraEvent = false;
        if (!_Active)
            return;

        _Active = false;

        scr_CameraScript cam = scr_GOList.Instance.GetCameraScript();
        if (finishOnTable)
        {
            // Destroys this object, so nothing on it runs after this frame.
            FinishingOnTable();
        }

        scr_UserInput.Instance.ResetFreeCursorPosition();
        cam.cursor.SetCursor(scr_Cursor.CursorType.Reset);
    }

    void FinishingOnTable()
    {
        scr_GOList.Instance.GetCameraScript().CameraState = LoF.camStateEnum.inRoom;
        scr_PanelManager.Instance.OnCameraEvent = false;
        scr_Lobby.GoToNextTower();
        Destroy(this.gameObject);
    }

    IEnumerator StartFade()
    {
        yield return new WaitForSeconds(delaiBeforeFadeToBlack);
        // Waits delaiBeforeFadeToBlack seconds after the start, not after the end.
        scr_PanelManager.Instance.EnableBlackScreen(true, 5.0f);
    }

    /*
     *  TESTING GIZMO
     **/
    void OnDrawGizmos()
    {
        Vector3 posGizmo = this.transform.position;
        posGizmo.y += 0.5f;
        Gizmos.DrawIcon(posGizmo, "giz_PrefabIcon.png");

        for (int i = 0; i < steps.Length; ++i)
        {
            if (steps[i].movementWaypoint)
            {
                if (steps[i].isFakePoint)
                {
                    Gizmos.color = fakeCamColor;
                    Gizmos.DrawSphere(steps[i].movementWaypoint.transform.position, 0.15f);
                }
                else
                {
                    Gizmos.color = wayPointColor;
                    Gizmos.DrawSphere(steps[i].movementWaypoint.transform.position, 0.2f);
                }
            }
        }

        if (lookAt)
        {
            Gizmos.color = lookAtColor;
            Gizmos.DrawSphere(lookAt.transform.position, 0.5f);
        }


        if (_Active)
            return;

        // With a fake first step, the preview starts from that point instead of the game camera.
        if (steps[0].isFakePoint || !scr_GOList.Instance)
            _InitialPos = steps[0].movementWaypoint.transform.position;

        else
            _InitialPos = scr_GOList.Instance.GetGameCamera().transform.position;

        List<Vector3> vpoints = new List<Vector3>();
        List<float> distances = new List<float>();

        for (int i = 0; i < _TestPrecision; ++i)
        {
            // i stops at 49, so t peaks at 0.98 and never reaches the end branch that would call
            // StopCamEvent.
            _TestTimer = (float)i / (float)(_TestPrecision) * GetTotalTime();
            vpoints.Add(CalculateBezier());

            if (i > 0)
                distances.Add((vpoints[i] - vpoints[i - 1]).magnitude);
        }

        float mindist = distances.Min();
        float maxdist = distances.Max();
        // Caps the minimum at half the maximum so the colour range is never zero when maxdist is
        // above zero.
        mindist = Mathf.Min(mindist, maxdist / 2.0f);

        for (int i = 0; i < _TestPrecision - 1; ++i)
        {        
            // Short segments, where the camera moves slowly, draw green; long ones draw red.
            Gizmos.color = Color.Lerp(Color.green, Color.red, (distances[i] - mindist) / (maxdist - mindist));

            Gizmos.DrawLine(vpoints[i], vpoints[i + 1]);
        }
    }
}
