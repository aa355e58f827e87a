/*
 * Button zones numbered explicitly from 0 to 3, with None last at 3.
 */
namespace LoF
{
    public enum buttonZoneEnum
    {
        LeftUpperButtonZone = 0,
        RightUpperButtonZone = 1,
        InventoryCenterZone = 2,
        None = 3
    }
}
