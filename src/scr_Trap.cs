using UnityEngine;

/// <summary>
/// A trap left by a broken obstacle: it hurts the avatar standing in it, once every damageDelay
/// seconds, and only during combat if onlyInCombat is set.
/// </summary>
public class scr_Trap : MonoBehaviour
{
	public bool onlyInCombat;
	public int damage = 1;
	public float damageDelay = 1f;

	float _NextDamageTime;

	void OnTriggerStay(Collider other)
	{
		if (Time.time < _NextDamageTime || !other.CompareTag("Player"))
		{
			return;
		}
		scr_Avatar avatar = other.GetComponent<scr_Avatar>();
		if (!avatar || (onlyInCombat && !avatar.IsInCombat()))
		{
			return;
		}
		_NextDamageTime = Time.time + damageDelay;
		avatar.ReceiveDamage(damage, "Trap", null, gameObject);
	}
}
