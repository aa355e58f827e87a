using UnityEngine;

/// <summary>
/// Put on a child collider of a creature, so touching that part deals the creature's collision
/// damage as its own trigger does, and hits on it can be traced back to the creature.
/// </summary>
public class scr_Nme_DamageByChildrenCollision : MonoBehaviour
{
	public scr_NmeMain nmeScript;

	void OnTriggerEnter(Collider other)
	{
		if (nmeScript.Dead || !nmeScript.movingParameters.damageByCollider)
		{
			return;
		}
		if (other.tag == "Player")
		{
			nmeScript.DamageByCollision(other.gameObject);
		}
	}
}
