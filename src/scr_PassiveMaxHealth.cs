/// <summary>
/// Raises the avatar's max health by maxHealthAdded while active.
/// </summary>
[System.Serializable]
public class scr_PassiveMaxHealth : scr_Power
{
	public int maxHealthAdded;

	public override void Initialize(scr_Avatar av)
	{
		av.ResetMaxHealth();
	}

	public override void Unactivate(scr_Avatar av)
	{
		av.ResetMaxHealth();
	}
}
