using UnityEngine;
using LoF;

/// <summary>
/// When the avatar is hit, the enemies around it are frozen.
/// </summary>
[System.Serializable]
public class scr_PassiveFrozenRevenge : scr_Power
{
	public float radius;
	public float freezeTime;
	public GameObject frozenNMEFX;

	public void ReceiveDamage(scr_Avatar av, string sourceName)
	{
		if (!IsActive)
			return;

		foreach (scr_NmeMain nme in scr_GOList.Instance.GetNmesWithinRadius(av.tr.position, radius))
		{
			if (!nme || nme.healthParameters.realHealth <= 0)
				continue;

			// Minibosses stay frozen for less time, as with the frozen burst.
			float time = nme.generalParameters.creatureType == creatureTypeEnum.miniboss ? freezeTime * nme.BossCrowdControlRatio : freezeTime;
			nme.AddBuff(new Nme_BuffItem_Frozen("FrozenRevenge", time), true, true);
			nme.AddBuff(new Nme_BuffItem_AddFX("FrozenRevengeFX", frozenNMEFX, true, time, false), false, false);
		}
	}
}
