using UnityEngine;

/// <summary>
/// The glyph key icon on the table, pointing the player to the glyph cards.
/// </summary>
public class scr_GlyphKey : MonoBehaviour
{
	public void SetVisibility(bool visible)
	{
		gameObject.SetActive(visible);
	}
}
