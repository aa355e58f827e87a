/// <summary>
/// Narrative voice lines. _CurrentNarrative is the line playing, set by LoF_AudioManager.
/// </summary>
[System.Serializable]
public class LoF_AudioList_CinematicAudio : LoF_AudioList
{
	public LoF_AudioItem _CurrentNarrative { get; set; }
}
