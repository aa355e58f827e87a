using UnityEngine;

/// <summary>
/// The menu background, with or without its sigil.
/// </summary>
public class scr_Panel_Background : MonoBehaviour
{
	public GameObject sigil;

	public void SetSigil(bool show)
	{
		sigil.SetActive(show);
	}
}
