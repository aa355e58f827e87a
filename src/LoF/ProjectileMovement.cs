/*
 * Projectile movement modes, from Forward at 0 through Custom at 3.
 */
namespace LoF
{
    public enum projectileMovement
    {
        Forward,
        Vector,
        TowardTarget,
        Custom
    }
}
