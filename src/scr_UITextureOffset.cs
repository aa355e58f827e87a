using UnityEngine;

/// <summary>
/// Scrolls a UI texture's UV rectangle by speed units per second along X, Y or both, regardless of
/// frame rate.
/// </summary>
public class scr_UITextureOffset : MonoBehaviour {
    public UITexture uiTexture;

	public float speed = 0.5f;

	public bool xAxis = true;
	public bool yAxis = false;

	public enum axe
	{
		X, 
		Y,
		Z
	}

	void Update () {
		Rect offset = uiTexture.uvRect;

		if (xAxis) {
			offset.x += speed * Time.deltaTime;
		}

		if (yAxis) {
			offset.y += speed * Time.deltaTime;
		}

		uiTexture.uvRect = offset;
	}
}
