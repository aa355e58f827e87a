/*
 * Aptitude states with Unavailable at -1, so Locked is 0 and Purchasable is 4.
 */
namespace LoF
{
    public enum aptitudeStateEnum
    {
        Unavailable = -1,
        Locked,
        Unlocked,
        Purchased,
        Active,
        Purchasable
    }
}
