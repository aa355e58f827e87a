/// <summary>
/// A float set per difficulty; reads as the value of the current difficulty.
/// </summary>
[System.Serializable]
public struct DifficultyFloat
{
	public float noobMode;
	public float normalMode;
	public float hardcoreMode;

	public static implicit operator float(DifficultyFloat d)
	{
		Difficulty current = scr_GameManager.Instance.difficulty;
		return current == Difficulty.NoobMode ? d.noobMode : current == Difficulty.HardcoreMode ? d.hardcoreMode : d.normalMode;
	}
}
