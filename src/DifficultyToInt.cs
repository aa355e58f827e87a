/// <summary>
/// One entry of a per-difficulty list of ints; read through DifficultyUtil.GetIntInList.
/// </summary>
[System.Serializable]
public class DifficultyToInt
{
	public Difficulty difficulty;
	public int value;
}
