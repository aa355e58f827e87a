/*
 * Holds references to a window's background sprite, label and single button.
 */
using UnityEngine;

public class UIWindow : MonoBehaviour {
	
	public UISprite background;
	
	public UILabel label;

	public UIButtonExtended button;
}
