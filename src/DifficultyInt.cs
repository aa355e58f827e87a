/// <summary>
/// An int set per difficulty; reads as the value of the current difficulty.
/// </summary>
[System.Serializable]
public struct DifficultyInt
{
	public int noobMode;
	public int normalMode;
	public int hardcoreMode;

	public static implicit operator int(DifficultyInt d)
	{
		Difficulty current = scr_GameManager.Instance.difficulty;
		return current == Difficulty.NoobMode ? d.noobMode : current == Difficulty.HardcoreMode ? d.hardcoreMode : d.normalMode;
	}
}
