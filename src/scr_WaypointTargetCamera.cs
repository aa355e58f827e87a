/*
 * Moves this object toward each step's waypoint in turn, using a coroutine chain that advances the
 * step index after each step's duration. FixedUpdate translates the object while active; while
 * inactive it snaps back to the starting position and stops the chain. SetLenght puts a given
 * object in as the first waypoint and activates the movement.
 */
using UnityEngine;
using System.Collections;

[System.Serializable]
public class waypointStep
{
    public GameObject   movementWaypoint;    // Movement Waypoint where the Camera Will be Heading
    public float        stepDuration;        // Time to be Taken for each waypoint

}

public class scr_WaypointTargetCamera : MonoBehaviour {


    //PUBLIC VARIABLES
    public Color        gizmoColor;
    public bool         drawGizmo = true;
    public waypointStep[] steps; // list of waypoints

    //PRIVATE VARIABLES
    //Movement
    bool     _Active;
    /// <summary>
    /// Written only by SetActive; Start reads it to tell whether SetActive was called before Start
    /// ran.
    /// </summary>
    int     _ReallyActive;
    float   _MovementSpeed;
    float   _ZoomSpeed;

    //Waypoints & Target
    int      _WaypointCounter;
    bool    _IsFollowing;
    Vector3 _WaypointDestination;
    Transform _Tr;   
    Vector3 _StartingPos;
   

    //Use this for initialization
    void Start()
    {
        _Tr = transform;
        if(_ReallyActive == 42)
            _Active = true;
        else
            _Active = false;

            
        _StartingPos = _Tr.position;
        _IsFollowing = false;
        _WaypointCounter = 0;

        if (steps.Length > 0)
        {
            _WaypointDestination = steps[_WaypointCounter].movementWaypoint.transform.position;

            // Runs even while inactive; FixedUpdate's reset stops it once the object has left its
            // start.
            StartCoroutine(ChangeStep(steps[_WaypointCounter].stepDuration));
        }
    }

    void FixedUpdate()
    {   if (steps.Length > 0)
        {
            if (_Active)
            {
                // After the last step the counter passes the end, so movement keeps heading to the
                // last waypoint.
                if (_WaypointCounter > steps.Length - 1)
                    _WaypointCounter = steps.Length - 1;

                PathFollowing();
            }
            else if (_Tr.position != _StartingPos)
                ResetWaypoint();
        }
    }

    void ResetWaypoint()
    {
        _Tr.position = _StartingPos;
        StopAllCoroutines();
        _WaypointCounter = 0;
    }
   
    public IEnumerator ChangeStep(float delay)
    {
        yield return new WaitForSeconds(delay);

        _WaypointCounter++;
        _IsFollowing = false;

        if (_WaypointCounter < steps.Length)
        {
            // The destination uses the index after the increment, which is the step just entered.
            _WaypointDestination = steps[_WaypointCounter].movementWaypoint.transform.position;
            StartCoroutine(ChangeStep(steps[_WaypointCounter].stepDuration));
        }
    }

    void PathFollowing()
    {
        if (!_IsFollowing)
        {
            // Speed is fixed once per step: distance 10, duration 2 and deltaTime 0.02 give 0.1
            // per call.
            _MovementSpeed = (Vector3.Distance(_Tr.position, _WaypointDestination) / steps[_WaypointCounter].stepDuration) * Time.deltaTime;
            _IsFollowing = true;
          
        }

        Vector3 lookat = _WaypointDestination - _Tr.position;
        lookat = lookat.normalized;

        lookat *= _MovementSpeed;

        
        _Tr.Translate(lookat, Space.World);
    }

    public bool GetActive()
    {
        return _Active;
    }

    public void SetActive(bool enable)
    {
        // Restarts only after Start has set _Tr, and only on an inactive-to-active change.
        if (enable && !_Active && _Tr != null && steps.Length > 0)
            RestartSteps();
        _Active = enable;
        _ReallyActive = 42;
    }

    void RestartSteps()
    {
        ResetWaypoint();
        _IsFollowing = false;
        _WaypointDestination = steps[_WaypointCounter].movementWaypoint.transform.position;
        StartCoroutine(ChangeStep(steps[_WaypointCounter].stepDuration));
    }

    public void SetLenght(GameObject myAvatar, float cameraTimeStep)
    {
        // The first waypoint follows the given object's current position when a step is entered.
        steps[0].movementWaypoint = myAvatar;
        steps[0].stepDuration = cameraTimeStep;
        SetActive(true);
    }

   

}
