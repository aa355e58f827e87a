using UnityEngine;

/// <summary>
/// Leaving a room at or under healthThresholdToHeal heals the avatar when the next room is
/// entered.
/// </summary>
[System.Serializable]
public class scr_PassiveLowHealthHeal : scr_Power
{
	public int healthThresholdToHeal;
	public int healAmount;
	/// <summary>
	/// Delay between the card table hiding and the heal.
	/// </summary>
	public float fxDelay;
	public GameObject fxPrefab;

	public bool HaveToTrigger { get; set; }

	public void Trigger()
	{
		if (!HaveToTrigger || !IsActive)
			return;

		HaveToTrigger = false;
		scr_Avatar av = scr_GOList.Instance.GetCurrentAvatarScript();
		av.Heal(healAmount);
		if (fxPrefab)
		{
			GameObject fx = Object.Instantiate(fxPrefab, av.tr.position, Quaternion.identity) as GameObject;
			fx.transform.parent = av.tr;
			Object.Destroy(fx, 3f);
		}
	}
}
