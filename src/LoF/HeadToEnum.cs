/*
 * Target choices, from AvatarOrBait at 0, the default, to Self at 9.
 */
namespace LoF
{
    public enum headToEnum
    {
        AvatarOrBait,
        ClosestEnemy,
        ClosestEnemyWithinRange,
        RandomEnemy,
        ClosestEnemyWithoutBuff,
        RandomEnemyWithoutBuff,
        ClosestRagdoll,
        RandomRagdoll,
        GolemTarget,
        Self
    }
}
