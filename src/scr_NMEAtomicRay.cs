/*
 * Drives a damaging ray that destroys its object (or toDestroy) after rayDuration and only starts
 * hurting 0.066 seconds after Start by enabling its collider then. While the trigger overlaps, the
 * current avatar takes damage each physics step it is not invincible, and impact effects and sound
 * play only when ReceiveDamage reports a hit.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class scr_NMEAtomicRay : MonoBehaviour
{
	public GameObject toDestroy;
	public float rayDuration;
	public Collider coll;
	public GameObject impactFX;
	public float impactHeight;
	public LoF_AudioItem impactSfx;
	[HideInInspector]
	public List<DifficultyToInt> damageByDiff;
	public int Damage => DifficultyUtil.GetIntInList(damageByDiff, 1);
	private void Awake()
	{
		// Disabled at first so the ray cannot damage in its opening frames.
		coll.enabled = false;
	}
	private IEnumerator Start()
	{
		if (!toDestroy)
		{
			toDestroy = base.gameObject;
		}
		Object.Destroy(toDestroy, rayDuration);
		yield return new WaitForSeconds(0.066f);
		coll.enabled = true;
	}
	private void OnTriggerStay(Collider hit)
	{
		// Damage needs the Player tag, no invincibility and the collider's object being the
		// current avatar.
		if (!(hit.tag != "Player") && !scr_GOList.Instance.GetCurrentAvatarScript().GetInvincibility() && hit.gameObject == scr_GOList.Instance.GetCurrentAvatar())
		{
			scr_Avatar currentAvatarScript = scr_GOList.Instance.GetCurrentAvatarScript();
			GameObject fromGameObject = base.gameObject;
			if (currentAvatarScript.ReceiveDamage(Damage, "Unknown", null, fromGameObject))
			{
				Vector3 position = scr_GOList.Instance.GetCurrentAvatarScript().transform.position + new Vector3(0f, impactHeight);
				scr_Pooler.instance.InstantiateFXFromPool(impactFX, position, Quaternion.identity);
				// The sound is stopped before playing so repeated hits restart it; OnDestroy stops
				// it as well.
				LoF_AudioUtilities.StopSFX(impactSfx);
				LoF_AudioUtilities.PlaySFX(impactSfx);
			}
		}
	}
	private void OnDestroy()
	{
		LoF_AudioUtilities.StopSFX(impactSfx);
	}
}
