/// <summary>
/// Nine call sources: animation, physics, lifecycle and UI press events, or None.
/// </summary>
public enum CallByEnum
{
    None = 0,
    AnimationEvent = 1,
    Trigger = 2,
    Collision = 3,
    OnAwake = 4,
    OnDestroy = 5,
    UI_OnClick = 6,
    UI_OnPressOn = 7,
    UI_OnPressOff = 8
}
