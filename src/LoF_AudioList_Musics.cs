/// <summary>
/// Music tracks. currentTrack is the one playing, set by LoF_AudioManager.
/// </summary>
[System.Serializable]
public class LoF_AudioList_Musics : LoF_AudioList
{
	/// <summary>
	/// NonSerialized keeps the playing track out of the inspector and out of saved data, so it is
	/// null until the manager sets it.
	/// </summary>
	[System.NonSerialized] public LoF_AudioItem currentTrack;

	/// <summary>
	/// Every track passes true for persistent, so any of them can be stopped or paused after it
	/// starts.
	/// </summary>
	public LoF_AudioItem splashMusic = Event("Music/splashMusic", true);
	public LoF_AudioItem menuMusic = Event("Music/menuMusic", true);
	public LoF_AudioItem bossMusic = Event("Music/bossMusic", true);
	/// <summary>
	/// The six level tracks are the only ones with combat set, so only they follow combat_status;
	/// the boss, room, menu and end-of-run tracks do not.
	/// </summary>
	public LoF_AudioItem lvl1Music = Event("Music/lvl1Music", true, true);
	public LoF_AudioItem lvl2Music = Event("Music/lvl2Music", true, true);
	public LoF_AudioItem lvl3Music = Event("Music/lvl3Music", true, true);
	public LoF_AudioItem lvl4Music = Event("Music/lvl4Music", true, true);
	public LoF_AudioItem lvl5Music = Event("Music/lvl5Music", true, true);
	public LoF_AudioItem lvl6Music = Event("Music/lvl6Music", true, true);
	/// <summary>
	/// Its path is "event:/Music/upgradeScreen"; throughout this list the event's name matches the
	/// field's name.
	/// </summary>
	public LoF_AudioItem upgradeScreen = Event("Music/upgradeScreen", true);
	public LoF_AudioItem treasureRoom = Event("Music/treasureRoom", true);
	public LoF_AudioItem prisonRoom = Event("Music/prisonRoom", true);
	public LoF_AudioItem sacrificialAltarRoom = Event("Music/sacrificialAltarRoom", true);
	public LoF_AudioItem secretRoom = Event("Music/secretRoom", true);
	public LoF_AudioItem shopRoom = Event("Music/shopRoom", true);
	public LoF_AudioItem premiumStore = Event("Music/premiumStore", true);
	public LoF_AudioItem achievementPage = Event("Music/achievementPage", true);
	public LoF_AudioItem musicDeath = Event("Music/musicDeath", true);
	public LoF_AudioItem musicVictory = Event("Music/musicVictory", true);
	public LoF_AudioItem tutorialMusic = Event("Music/tutorialMusic", true);
}
