/*
 * Init records the UITexture's pivot, depth and local position, and SettleTexture restores them
 * and resets scale to one. Before Init runs, SettleTexture does nothing.
 */
using UnityEngine;

public class scr_SelfResetTextureAfterTween : MonoBehaviour
{
	UITexture _Texture;
	Vector3 _OriPos;
	UIWidget.Pivot _OriPivot;
	int _OriDepth;

	public void Init ()
	{
		_Texture = GetComponent<UITexture> ();
		_OriPivot = _Texture.pivot;
		_OriDepth = _Texture.depth;
		_OriPos = _Texture.transform.localPosition;
	}

	public void SettleTexture ()
	{
		if (_Texture == null) {
			return;
		}

		_Texture.pivot = _OriPivot;
		_Texture.depth = _OriDepth;
		_Texture.transform.localPosition = _OriPos;
		_Texture.transform.localScale = Vector3.one;
	}


}
