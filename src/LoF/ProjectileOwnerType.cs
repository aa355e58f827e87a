/*
 * Projectile ownership: byAvatar 0, byNME 1, Neutral 2.
 */
namespace LoF
{
    public enum projectileOwnerType
    {
        byAvatar,
        byNME,
        Neutral
    }
}
