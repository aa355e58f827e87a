using UnityEngine;

/// <summary>
/// Ragdoll of a dead enemy: its bones go limp when enabled and take the killing blow's explosion
/// force. Components on the ragdoll's own object (the enemy's root body and capsule) are left to
/// the enemy script.
/// </summary>
public class scr_Ragdoll : MonoBehaviour
{
	Rigidbody[] _Bodies;
	Collider[] _Colliders;

	void Awake()
	{
		_Bodies = GetComponentsInChildren<Rigidbody>(true);
		_Colliders = GetComponentsInChildren<Collider>(true);
	}

	public void EnableRagdoll(bool enable)
	{
		foreach (Rigidbody body in _Bodies)
		{
			if (body.gameObject != gameObject)
			{
				body.isKinematic = !enable;
			}
		}
		foreach (Collider col in _Colliders)
		{
			if (col.gameObject != gameObject)
			{
				col.enabled = enable;
			}
		}
	}

	public void TakeExplosionForce(Vector3 position, float force)
	{
		foreach (Rigidbody body in _Bodies)
		{
			if (!body.isKinematic)
			{
				body.AddExplosionForce(force, position, 0f, 0.25f, ForceMode.VelocityChange);
			}
		}
	}

	/// <summary>
	/// Removes the ragdoll now. With leaveDeadPoint a dead point stays where the enemy lay, so
	/// creatures feeding on the dead can still find it.
	/// </summary>
	public void DestroyRagdollImmediate(bool leaveDeadPoint)
	{
		scr_NmeMain nme = GetComponentInParent<scr_NmeMain>();
		if (leaveDeadPoint && nme)
		{
			scr_GOList.Instance.deadList.Add(new LoF.deadPoint(nme));
		}

		Destroy(nme ? nme.gameObject : gameObject);
	}
}
