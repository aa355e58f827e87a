using UnityEngine;

/// <summary>
/// The clockwork lock laid over a glyph card; the card drives its parts when it is unlocked.
/// </summary>
public class scr_GlyphCard : MonoBehaviour
{
	public GameObject glyphKeyPosessed;
	public GameObject glyphKey;
	public Animator glyphAnimator;
	public GameObject fxPrefab1;
}
