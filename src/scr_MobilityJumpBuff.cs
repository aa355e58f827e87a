/// <summary>
/// Landing a jump hurts more, and the avatar runs faster and stays invincible longer after it.
/// </summary>
[System.Serializable]
public class scr_MobilityJumpBuff : scr_Power
{
	public float extraDamage;
	public float speedAdded;
	public float extraDuration;

	/// <summary>
	/// Set on landing, cleared when the shadow walk invincibility ends.
	/// </summary>
	public bool BuffActive { get; set; }

	public float GetExtraDuration()
	{
		return IsActive ? extraDuration : 0f;
	}

	public override void Unactivate(scr_Avatar av)
	{
		BuffActive = false;
		av.CalculateSpeed();
	}
}
