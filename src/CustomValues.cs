/// <summary>
/// Per-enemy slot for values specific to one creature's scripts; no creature in this build stores
/// any.
/// </summary>
[System.Serializable]
public class CustomValues
{
}
