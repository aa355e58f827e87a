/*
 * Invincibility sources, from Hit at 0 through Cinematic at 7.
 */
namespace LoF
{
    public enum invincibility
    {
    	Hit,
    	ShadowWalk,
    	IAmMagic,
    	StoneSkinHit,
    	Meta,
    	SpiritShield,
    	HardToKill,
        Cinematic
    }
}
