/// <summary>
/// Sounds of gameplay elements: boss spawn and lost powers.
/// </summary>
[System.Serializable]
public class LoF_AudioList_GamePlayElementsSFX : LoF_AudioList
{
	public LoF_AudioItem bossSpawn = Event("SFX/GameplayElements/bossSpawn");
	public LoF_AudioItem playerLostPower = Event("SFX/GameplayElements/playerLostPower");
}
