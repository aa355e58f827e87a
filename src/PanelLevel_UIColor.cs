/*
 * Serializable set of eight UI tint colors, one field for each level from one to eight.
 */
using UnityEngine;

[System.Serializable]
public class PanelLevel_UIColor
{
    public Color lvl1UITint;
    public Color lvl2UITint;
    public Color lvl3UITint;
    public Color lvl4UITint;
    public Color lvl5UITint;
    public Color lvl6UITint;
    public Color lvl7UITint;
    public Color lvl8UITint;
}
