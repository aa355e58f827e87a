/// <summary>
/// One entry of a per-difficulty list of floats; read through DifficultyUtil.GetFloatInList.
/// </summary>
[System.Serializable]
public class DifficultyToFloat
{
	public Difficulty difficulty;
	public float value;
}
