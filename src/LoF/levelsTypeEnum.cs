/*
 * Level kinds: None at 0 and eight named levels at 1 to 8.
 */
namespace LoF
{
	public enum levelsTypeEnum
	{
		None,
		PryingEyes,
		TheNextGeneration,
		TheCabal,
        HurtfulOrdeal,
		TheLastVoyage,
        SandsOfOblivion,
        ShatteredInnocence,
        MirrorsOfFate
	}
}
