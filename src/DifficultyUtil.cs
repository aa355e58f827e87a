using System.Collections.Generic;

public static class DifficultyUtil
{
	/// <summary>
	/// Value of the entry for the current difficulty, or defaultValue when the list has none.
	/// </summary>
	public static int GetIntInList(List<DifficultyToInt> list, int defaultValue = 0)
	{
		DifficultyToInt item = list == null ? null : list.Find(d => d.difficulty == scr_GameManager.Instance.difficulty);
		return item != null ? item.value : defaultValue;
	}

	public static float GetFloatInList(List<DifficultyToFloat> list, float defaultValue = 0f)
	{
		DifficultyToFloat item = list == null ? null : list.Find(d => d.difficulty == scr_GameManager.Instance.difficulty);
		return item != null ? item.value : defaultValue;
	}
}
