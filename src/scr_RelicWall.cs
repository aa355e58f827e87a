/// <summary>
/// Glyph aimed with two taps, between which the input shows a wall preview. The preview is
/// removed once the glyph fires or is reset.
/// </summary>
[System.Serializable]
public class scr_RelicWall : scr_Relic
{
	/// <summary>
	/// The preview starts perpendicular to the avatar-to-first-tap line, else along it.
	/// </summary>
	public bool defaultToPerpendicular = true;

	public override void Shoot()
	{
		base.Shoot();
		_InputManager.ClearWall();
	}

	public override void Reset()
	{
		base.Reset();
		_InputManager.ClearWall();
	}
}
