using UnityEngine;

/// <summary>
/// Shield carried by an enemy (collider tagged "shield"): basic attacks that hit it are stopped,
/// and the owner shows its shield icon and plays its shield sound instead of taking damage.
/// </summary>
public class scr_NmeShield : MonoBehaviour
{
	public GameObject impactFX;
	/// <summary>
	/// Beams hit the shield every frame; the sound and FX are spaced by this delay.
	/// </summary>
	public float feedbackDelay = 0.25f;

	scr_NmeMain _Owner;
	float _LastFeedbackTime = -1f;

	void Awake()
	{
		_Owner = GetComponentInParent<scr_NmeMain>();
	}

	public void Process(scr_BasicAttackProjectile projectile)
	{
		if (Time.time - _LastFeedbackTime >= feedbackDelay)
		{
			_LastFeedbackTime = Time.time;

			if (_Owner && !_Owner.Dead)
			{
				_Owner.AddShieldIcon();
				_Owner.Play_NmeSound(11);
			}
			scr_Pooler.instance.InstantiateFXFromPool(impactFX, projectile.GetHitPos(), Quaternion.identity, null, 0.5f);
		}

		projectile.GetDestroyed();
	}
}
