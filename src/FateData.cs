/*
 * Asset for one fate: its character, name, video index and the achievement condition that unlocks
 * it.
 */
using UnityEngine;

public class FateData : ScriptableObject {
	public LoF.CharacterEnum character;
	public string uniqueName;
	public int videoIndex;
	public bool isBackground;

	public string conditionStat { get; set; }
	public int conditionGoal { get; set; }
	public scr_Achievement unlocker {get; set; }
}
