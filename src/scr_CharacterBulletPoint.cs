/*
 * Holds references to a bullet sprite and its text label.
 */
using UnityEngine;

public class scr_CharacterBulletPoint : MonoBehaviour
{
    public UISprite bullet;
    public UILabel label;
}
