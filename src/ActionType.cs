/// <summary>
/// Input actions of the player.
/// </summary>
public enum ActionType
{
    /// <summary>
    /// Each member has an explicit value, so reordering the list does not change its integer.
    /// </summary>
    MovementHorizontal = 0,
    MovementVertical = 1,
    AimHorizontal = 2,
    AimVertical = 3,
    BasicAttack = 4,
    Mobility = 5,
    Glyph = 6,
    ShopTop = 7,
    ShopLeft = 8,
    ShopRight = 9,
    ShopBottom = 10,
    ShopReroll = 11,
    USELESS_TeleportLeftHand = 12,
    TeleportRightHand = 13,
    MenuPause = 14,
    MenuAccept = 15,
    MenuCancel = 16,
    MenuTabLeft = 17,
    MenuTabRight = 18,
    Select = 19,
    GlyphMenu = 20,
    /// <summary>
    /// None is 21, not zero, so a default ActionType is MovementHorizontal.
    /// </summary>
    None = 21
}
