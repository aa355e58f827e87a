/*
 * Two charge kinds: MobilityCharges as 0 and AttackCharge as 1.
 */
namespace LoF
{
    public enum chargesType
    {
    	MobilityCharges,
    	AttackCharge
    }
}
