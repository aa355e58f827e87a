/*
 * A button that also holds references to its background sprite and label.
 */
using UnityEngine;

public class UIButtonExtended : UIButton {

	public UISprite background;

	public UILabel label;
}
