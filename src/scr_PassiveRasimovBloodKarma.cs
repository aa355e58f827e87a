/// <summary>
/// Rasimov: once health has been sacrificed, health orbs give extraHealth more.
/// </summary>
[System.Serializable]
public class scr_PassiveRasimovBloodKarma : scr_Power
{
	public int extraHealth;

	bool _On;

	public void OnHealthSacrifice()
	{
		_On = true;
	}

	public bool CheckIfOn()
	{
		return IsActive && _On;
	}

	public int GetExtraHealth()
	{
		return CheckIfOn() ? extraHealth : 0;
	}

	/// <summary>
	/// The karma lasts the whole run; it is cleared only once the power is no longer active.
	/// </summary>
	public override void Reset(scr_Avatar av)
	{
		if (!IsActive)
			_On = false;
	}
}
