/*
 * Drives a free camera rig by keypad, using unscaled time so it still works while the game is
 * paused. Each frame it refreshes the target position, applies yaw, pitch, height and distance
 * input, and then sets position, rotation and scale. Keypad5 cycles the target through the avatar
 * and every enemy, and FixTargetTo locks the rig on one object until that object is destroyed.
 * Distance is applied as localScale, so it scales the offsets of any child transforms.
 */
using UnityEngine;

public class scr_CameraCinematic : MonoBehaviour {

    private float _RotSpeed = 45;
    private float _HeightRotSpeed = 25;
    // The rotation in degres around the target
    public float rotation = 0;
    public float autoRot = 0;
    public float heightRot = 0;

    public float height = 3.25f;
    private float _HeightSpeed = 2.5f;

    public float dist = 1f;
    private float _DistSpeed = 0.4f;

    private float _Timer = 0;

    // The object which the camera follows
    private GameObject _Target;
    private Vector3 _TargetPos;
    private int _TargetID = 0;

    /// <summary>
    /// While this is set, SwapTarget does nothing, so Keypad5 is ignored until the locked target
    /// disappears.
    /// </summary>
    private bool _LockTarget = false;

    public void FixTargetTo(GameObject target)
    {
        _LockTarget = true;
        _Target = target;
    }
    

    void Awake()
    {
        // If FixTargetTo ran before Awake, the locked target is kept; otherwise the rig starts on
        // the current avatar.
        if(!_LockTarget)
        {
            _Target = scr_GOList.Instance.GetCurrentAvatar();
            if(_Target)
                _TargetPos = _Target.transform.position ;
        }
    }
       
        // Update is called once per frame
    void Update () {

        ProcessTarget();

        RotateHorizontal();
        RotateVertical();

        MoveVertical();
        MoveDist();

        // The pivot sits above the target, and the rotation applies pitch (heightRot) and yaw
        // (rotation) around that pivot.
        transform.position = _TargetPos + Vector3.up * height;
        transform.localRotation = Quaternion.Euler(heightRot, rotation, 0);
        transform.localScale = Vector3.one * dist;
    }

    void ProcessTarget()
    {
        if(Input.GetKeyDown(KeyCode.Keypad5))
        {
            SwapTarget();
        }

        if(_Target)
        {
            _TargetPos = _Target.transform.position;
        }
        else if(_LockTarget)
        {
            _LockTarget = false;
            SwapTarget();
        }
    }

    void SwapTarget()
    {
        if (_LockTarget)
            return;

        _TargetID++;

        int nmeCount = scr_GOList.Instance.nmes.Count;
        // IDs cycle through 0..nmeCount. With 3 enemies the sequence is 1, 2, 3, 0, where 0 is the
        // avatar and k means nmes[k-1]. With no enemies the ID always stays 0.
        _TargetID %= nmeCount + 1;

        if(_TargetID == 0)
        {
            _Target = scr_GOList.Instance.GetCurrentAvatar();
        }
        else
        {
            _Target = scr_GOList.Instance.nmes[_TargetID - 1].gameObject;
        }
    }

    void RotateHorizontal()
    {
        float rotSpeed = 0;
        if (Input.GetKey(KeyCode.Keypad4))
        {
            rotSpeed = -_RotSpeed * Time.unscaledDeltaTime;
        }
        else if (Input.GetKey(KeyCode.Keypad6))
        {
            rotSpeed = _RotSpeed * Time.unscaledDeltaTime;
        }
        // autoRot adds a constant spin, in degrees per second, on top of any manual input.
        rotSpeed += autoRot * Time.unscaledDeltaTime;

        rotation += rotSpeed;
    }

    void RotateVertical()
    {
          
        float rotSpeed = 0;
        if (Input.GetKey(KeyCode.Keypad2))
        {
            rotSpeed = -_HeightRotSpeed * Time.unscaledDeltaTime;
        }
        else if (Input.GetKey(KeyCode.Keypad8))
        {
            rotSpeed = _HeightRotSpeed * Time.unscaledDeltaTime;
        }
        heightRot += rotSpeed;

        // Pitch is kept between -45 and 45 degrees.
        heightRot = Mathf.Clamp(heightRot, -45, 45);


    }

    void MoveVertical()
    {
        float speed = 0;
        if (Input.GetKey(KeyCode.Keypad3))
        {
            speed = -_HeightSpeed * Time.unscaledDeltaTime;
        }
        else if (Input.GetKey(KeyCode.Keypad9))
        {
            speed = _HeightSpeed * Time.unscaledDeltaTime;
        }

        height += speed;
        // Height stays between 0 and 25 units above the target.
        height = Mathf.Clamp(height, 0, 25);
    }


    void MoveDist()
    {
        float speed = 0;
        if (Input.GetKey(KeyCode.Keypad0))
        {
            speed = -_DistSpeed * Time.unscaledDeltaTime;
        }
        else if (Input.GetKey(KeyCode.KeypadPeriod))
        {
            speed = _DistSpeed * Time.unscaledDeltaTime;
        }

        dist += speed;

        // Distance has a lower limit of 0.5 and no upper limit.
        if (dist < 0.5f)
            dist = 0.5f;
    } 

}
