/*
 * Drives a lobbed projectile that starts aimed horizontally at the avatar or bait, tilted upward,
 * then pitches down steadily until it drops to targetY and switches to homing. Friendly fire stays
 * off until it starts descending toward the target or leaves the lob, and after the lob the pitch
 * is swung back up and flattened so it homes horizontally.
 */
using UnityEngine;

public class scr_EyeCarrierProjectile : scr_Projectile
{
	public float upwardAngle = 45f;
	public float rotationTowardBottomSpeed = 5f;
	public float targetY = 1f;
	public bool startTargetingAtApex;
	private bool _BalisticMode = true;
	private bool _ReturnStraight;
	protected override void Start()
	{
		base.Start();
		target = scr_GOList.Instance.GetAvatarOrBait(transform.position).transform;
		Vector3 position = target.position;
		position.y = tr.position.y;
		Vector3 dir = position - transform.position;
		dir.Normalize();
		float angle = Mathf.Acos(Mathf.Clamp(Vector3.Dot(tr.forward, dir), -1f, 1f)) * Mathf.Rad2Deg;
		float y = Vector3.Cross(transform.forward, dir).y;
		tr.Rotate(Vector3.up * y, angle);
		movementType = LoF.projectileMovement.Forward;
		// The horizontal aim comes first, then the upward tilt of upwardAngle.
		tr.Rotate(Vector3.right, -upwardAngle);
		friendlyFire = false;
	}
	protected override void Update()
	{
		if (_BalisticMode && target)
		{
			tr.Rotate(Vector3.right, rotationTowardBottomSpeed * Time.deltaTime);
			// Negative forward y marks the apex; from there the flag lets it steer toward the
			// target at its own height.
			if (tr.forward.y < 0f && startTargetingAtApex)
			{
				Vector3 position = target.position;
				position.y = tr.position.y;
				TurnTowardTarget(position);
				friendlyFire = true;
			}
			// Leaving the lob at targetY hands movement to homing.
			if (tr.position.y <= targetY)
			{
				StopBalisticMode();
			}
		}
		else if (_ReturnStraight)
		{
			// The pitch rises at four times the descent rate until forward tips above horizontal,
			// then y is zeroed to level it.
			tr.Rotate(Vector3.right, -rotationTowardBottomSpeed * 4f * Time.deltaTime);
			if (tr.forward.y > 0f)
			{
				Vector3 forward = tr.forward;
				forward.y = 0f;
				tr.forward = forward;
				_ReturnStraight = false;
			}
		}
		base.Update();
	}
	private void StopBalisticMode()
	{
		_BalisticMode = false;
		movementType = LoF.projectileMovement.TowardTarget;
		friendlyFire = true;
		_ReturnStraight = true;
	}
	protected override void ProcessTimer()
	{
		base.ProcessTimer();
	}
}
