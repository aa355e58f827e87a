/// <summary>
/// Room ambiance loops, started and stopped per room type.
/// </summary>
[System.Serializable]
public class LoF_AudioList_Ambiance : LoF_AudioList
{
	/// <summary>
	/// Each field initializer runs when the list is constructed, so every item gets its own new
	/// FMODAsset pointing at "event:/" plus the string, here "event:/Ambiance/windStart". Every
	/// item passes true for persistent, and none sets combat, so no ambiance follows combat_status.
	/// </summary>
	public LoF_AudioItem windStart = Event("Ambiance/windStart", true);
	public LoF_AudioItem specialRoom_01_A = Event("Ambiance/specialRoom_01_A", true);
	public LoF_AudioItem specialRoom_01_B = Event("Ambiance/specialRoom_01_B", true);
	public LoF_AudioItem specialRoom_01_C = Event("Ambiance/specialRoom_01_C", true);
	public LoF_AudioItem specialRoom_02_A = Event("Ambiance/specialRoom_02_A", true);
	public LoF_AudioItem specialRoom_02_B = Event("Ambiance/specialRoom_02_B", true);
	public LoF_AudioItem specialRoom_02_C = Event("Ambiance/specialRoom_02_C", true);
	public LoF_AudioItem specialRoom_03_A = Event("Ambiance/specialRoom_03_A", true);
	public LoF_AudioItem specialRoom_03_B = Event("Ambiance/specialRoom_03_B", true);
	public LoF_AudioItem specialRoom_03_C = Event("Ambiance/specialRoom_03_C", true);
	public LoF_AudioItem specialRoom_04 = Event("Ambiance/specialRoom_04", true);
	/// <summary>
	/// Unity serializes these fields by name, so renaming one drops any event swapped in through
	/// the inspector; editing the string changes only the default event.
	/// </summary>
	public LoF_AudioItem treasureRoomAmbiance = Event("Ambiance/treasureRoomAmbiance", true);
	public LoF_AudioItem prisonAmbiance = Event("Ambiance/prisonAmbiance", true);
	public LoF_AudioItem altarAmbiance = Event("Ambiance/altarAmbiance", true);
	public LoF_AudioItem upgradeAmbiance = Event("Ambiance/upgradeAmbiance", true);
	public LoF_AudioItem sacrificialAltarAmbiance = Event("Ambiance/sacrificialAltarAmbiance", true);
	public LoF_AudioItem secretRoomAmbiance = Event("Ambiance/secretRoomAmbiance", true);
}
