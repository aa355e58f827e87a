/// <summary>
/// Sounds of game-state changes: start, teleports and cutscenes.
/// </summary>
[System.Serializable]
public class LoF_AudioList_GameplayStateSFX : LoF_AudioList
{
	/// <summary>
	/// Only the two teleports and the three tower-exit items pass true, so only they keep an
	/// instance that can be stopped, paused or queried; gamestart, cutscene_enterTower and both
	/// LevelEnd items play without one.
	/// </summary>
	public LoF_AudioItem gamestart = Event("SFX/GameplayState/gamestart");
	public LoF_AudioItem teleporting = Event("SFX/GameplayState/teleporting", true);
	public LoF_AudioItem teleporting_oneHand = Event("SFX/GameplayState/teleporting_oneHand", true);
	public LoF_AudioItem cutscene_enterTower = Event("SFX/GameplayState/cutscene_enterTower");
	/// <summary>
	/// Its asset is named "SFX/GameplayState/cutscene_exitTower", which is the path without the
	/// "event:/" prefix.
	/// </summary>
	public LoF_AudioItem cutscene_exitTower = Event("SFX/GameplayState/cutscene_exitTower", true);
	public LoF_AudioItem cutscene_exitTower_doorOpen = Event("SFX/GameplayState/cutscene_exitTower_doorOpen", true);
	public LoF_AudioItem cutscene_exitTower_vanish = Event("SFX/GameplayState/cutscene_exitTower_vanish", true);
	public LoF_AudioItem cutscene_LevelEnd_Start = Event("SFX/GameplayState/cutscene_LevelEnd_Start");
	public LoF_AudioItem cutscene_LevelEnd_End = Event("SFX/GameplayState/cutscene_LevelEnd_End");
}
