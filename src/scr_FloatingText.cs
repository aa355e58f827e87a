/*
 * Links one floating text object to its NGUI label and sprite.
 */
using UnityEngine;

public class scr_FloatingText : MonoBehaviour {

    public UILabel label;
    public UISprite sprite;
}
