/// <summary>
/// What a permanent buff gives: more attack damage, health or power, an unlock, or a special power.
/// </summary>
public enum PermanentBuffType
{
	AttackDamage,
	Health,
	Unlock,
	SpecialPower,
	Power
}
