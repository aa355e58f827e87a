using UnityEngine;

/// <summary>
/// Moves this UI element between two fixed local heights depending on whether the controls are
/// inverted.
/// </summary>
public class scr_AdjustControlInverseOffset : MonoBehaviour
{
    public float invertedYOffset;

    // The Y position used when the controls are not inverted.
    private float _originalY;
    private bool _wasInverted;

    void Start()
    {
        // The non-inverted height is fixed at 22 and does not come from the scene position; the
        // inverted height is -42, and invertedYOffset is not used.
        _originalY = 22;

        // Apply offset based on the current control scheme.
        ApplyOffset(scr_UserInput.Instance.GetControlsSide() == scr_UserInput.ctrlSideEnum.Inverted);
    }

    void Update()
    {
        bool isInverted = scr_UserInput.Instance.GetControlsSide() == scr_UserInput.ctrlSideEnum.Inverted;
        // The offset is reapplied only when the scheme changes. _wasInverted starts false, so
        // Start's call covers the case where the scheme is already inverted.
        if (isInverted != _wasInverted)
        {
            ApplyOffset(isInverted);
        }
        _wasInverted = isInverted;
    }

    // Adjusts the object's Y position depending on whether the control scheme is inverted.
    void ApplyOffset(bool apply)
    {
        Vector3 pos = transform.localPosition;
        if (apply)
        {
            // When inverted, move to the fixed inverted Y position.
            pos.y = -42;
        }
        else
        {
            // Otherwise, reset to the original Y position.
            pos.y = _originalY;
        }
        transform.localPosition = pos;
    }
}
