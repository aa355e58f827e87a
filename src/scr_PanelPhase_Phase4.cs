using UnityEngine;

/// <summary>
/// Panel of the glyph phase. Its help opens by itself at the start of the phase, under
/// helpMeParent.
/// </summary>
public class scr_PanelPhase_Phase4 : scr_PanelPhase
{
	public Transform helpMeParent;
}
