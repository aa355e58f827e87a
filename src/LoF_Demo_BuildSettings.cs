/// <summary>
/// What a demo build is set to: its difficulty, which heroes are open, the levels shown for
/// them, the starting resources (0 keeps the hero's own) and a few display choices.
/// </summary>
[System.Serializable]
public class LoF_Demo_BuildSettings
{
	public int gameDifficulty = (int)Difficulty.NormalMode;

	public bool aeonUnlocked = true;
	public bool bigmoUnlocked;
	public bool mukaiUnlocked;
	public bool rasimovUnlocked;

	public bool firstRun = true;
	public bool firstDeath;

	public int levelOverrideAeon;
	public int levelOverrideBigmo;
	public int levelOverrideMukai;
	public int levelOverrideRasimov;

	public int keyOverride;
	public int manaOverride;
	public int powersOverride;
	public int healthOverride;

	public bool hideEndButton;
	public bool revealBoss;
}
