/*
 * Buff kinds: None at 0 and fourteen others up to DmgLink at 14.
 */
namespace LoF
{
	public enum nmeBuffTypeEnum
	{
		None,
		DoT,
		haveAvatarPower,
		Confusing,
		Stun,
		SoulOfAncestor,
		haveLifeDrained,
		AddPrefabMarker,
		SlowDown,
		Hunted,
		FX,
		Frozen,
		Immune,
		SpeedUp,
		DmgLink
	}
}
