/*
 * Impact sound kinds, from None at 0 through ShadowWalk at 10.
 */
namespace LoF
{
	public enum impactsSFXTypeEnum
	{
        None,
        PlayerBasicAttack,
		Blade,
		Bullet,
		Electricity,
		Explosion,
		Fire,
		Force,
		Magic,
		Missile,
		ShadowWalk
	}
}
