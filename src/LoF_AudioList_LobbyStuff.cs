/// <summary>
/// Lobby sounds. No lobby sound is played through this list yet.
/// </summary>
[System.Serializable]
public class LoF_AudioList_LobbyStuff : LoF_AudioList
{
}
