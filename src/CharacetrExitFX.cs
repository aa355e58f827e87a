/*
 * Holds one character's exit prefabs for the idle, active and not-pressed states, plus a color
 * that defaults to white.
 */
using UnityEngine;
using LoF;

[System.Serializable]
public class CharacetrExitFX 
{
    public CharacterEnum character;

    public GameObject exitPrefab_Idle;

    public GameObject exitPrefab_Active;

    public GameObject exitPrefab_NotPressed;

    public Color exitColor = Color.white;
}
