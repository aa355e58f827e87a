using UnityEngine;

/// <summary>
/// Rasimov's souls. unlootableTime holds the loot back after it lands; it applies to one spawn
/// only, since pooled essences are reused.
/// </summary>
public class scr_Loot_LifeEssence : scr_Loot
{
	public float unlootableTime;

	float _LootableTime;

	public override void PoolStart()
	{
		_LootableTime = Time.time + unlootableTime;
		unlootableTime = 0;
		base.PoolStart();
	}

	public override bool CanBeLooted()
	{
		return Time.time >= _LootableTime && base.CanBeLooted();
	}

	protected override void OnLoot()
	{
		scr_Avatar_Rasimov rasimov = scr_GOList.Instance.GetCurrentAvatarScript() as scr_Avatar_Rasimov;
		if (rasimov)
		{
			rasimov.LootLifeEssence(value);
		}
	}
}
