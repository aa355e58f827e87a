/// <summary>
/// The family a permanent buff is shown under; its name picks the buff's icon
/// ("Upgrades_Icons_" + category).
/// </summary>
public enum PermanentBuffCategory
{
	Attack,
	Health,
	Power,
	Passive,
	Mobility,
	Relic
}
