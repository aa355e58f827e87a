/// <summary>
/// Adds speedAdded to the avatar's speed while active.
/// </summary>
[System.Serializable]
public class scr_PassiveSpeedIncrease : scr_Power
{
	public float speedAdded;

	public override void Initialize(scr_Avatar av)
	{
		av.CalculateSpeed();
	}

	public override void Unactivate(scr_Avatar av)
	{
		av.CalculateSpeed();
	}
}
