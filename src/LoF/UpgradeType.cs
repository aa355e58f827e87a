/*
 * Upgrade categories: three single kinds, three pairs, then All at 6.
 */
namespace LoF
{
    public enum upgradeType
    {
    	Passive,
    	Mobility,
    	Attack,
    	PassiveMobility,
    	PassiveAttack,
    	MobilityAttack,
    	All
    }
}
