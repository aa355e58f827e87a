/// <summary>
/// Names of stats counted from several places.
/// </summary>
public static class Statistics
{
	public static class Stat
	{
		public const string ManaGeneratedBy_Obstacles = "ManaGeneratedBy_Obstacles";
		public const string ManaGeneratedBy_LastHit = "ManaGeneratedBy_LastHit";
		public const string ManaGeneratedBy_SelfLastHit = "ManaGeneratedBy_SelfLastHit";
		public const string RasimovXP_SoulsGeneratedByLastHit = "RasimovXP_SoulsGeneratedByLastHit";
	}
}
