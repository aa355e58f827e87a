/*
 * Spins this object around one local axis each frame. It supports a hardcore-mode speed, a random
 * direction on enable, and detaching from its parent while still following that parent's position.
 */
using UnityEngine;

public class scr_Rotate : MonoBehaviour
{
    public enum axe
    {
        X, Y, Z
    }

    public bool scaledWithTime;
    public bool includeAvatarTimeRatio;

    public float rotationSpeed = 40f;
    /// <summary>
    /// A negative value means no override; any value of 0 or above replaces rotationSpeed in
    /// hardcore mode.
    /// </summary>
    public float overrideRotationSpeedHard = -1f;

    public axe rotationAxe = axe.Y;
    System.Collections.Generic.List<Vector3> axes = new System.Collections.Generic.List<Vector3>()
            {
                new Vector3 (1, 0, 0),
                new Vector3 (0, 1, 0),
                new Vector3 (0, 0, 1)
            };

    public bool randomRotationDirection;
    public bool detachAndFollow;
    private Transform _ToFollow;


    void OnEnable()
    {
        // Negates the current speed, so over several enables the sign can flip back and forth.
        if (randomRotationDirection)
            if (Random.Range(0,2) == 0)
                rotationSpeed = -rotationSpeed;
    }

    void Update()
    {
        float finalSpeed = rotationSpeed;

        if ( scr_GameManager.Instance.difficulty == Difficulty.HardcoreMode && overrideRotationSpeedHard >= 0)
            finalSpeed = overrideRotationSpeedHard;

        if (scaledWithTime)
        {
            // Speed is in degrees per second: 40 with a 0.02-second frame turns 0.8 degrees.
            finalSpeed *= Time.deltaTime;

            if (includeAvatarTimeRatio)
                finalSpeed *= scr_GOList.Instance.GetCurrentAvatarScript().GetReverseTimeRatio();
        }
        else
            finalSpeed *= RealTime.deltaTime;

        // The enum order X, Y, Z indexes the axes list.
        transform.Rotate(axes[(int)rotationAxe], finalSpeed);
    }

    void Start()
    {
        if (detachAndFollow)
        {
            _ToFollow = transform.parent;
            // The object moves up to its grandparent, so it stops inheriting the old parent's
            // rotation; LateUpdate copies only that parent's position.
            transform.parent = transform.parent.parent;
        }
    }

    void LateUpdate()
    {
        if (detachAndFollow)
            transform.position = _ToFollow.transform.position;
    }
}
