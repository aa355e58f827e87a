/*
 * Drives a projectile that first falls under gravity from an initial upward speed, then after
 * rocketStartTime switches to homing at rocketSpeed. Init resets the phase, ProcessTimer triggers
 * the switch once, and TurnTowardTarget steers with a turn rate that rises the longer the rocket
 * flies.
 */
using UnityEngine;

public class scr_DroneProjectile : scr_Projectile
{
	public float initialVerticalSpeed;
	private float _VerticalSpeed;
	public bool differentHardRotationSpeed;
	public float hardRotationSpeed;
	public float rocketStartTime;
	[HideInInspector]
	public DifficultyFloat rocketSpeed;
	private bool _RocketStarted;
	protected override void Start()
	{
		base.Start();
		movementType = LoF.projectileMovement.Forward;
	}
	protected override void Update()
	{
		base.Update();
		if (!_RocketStarted)
		{
			ApplyGravity();
		}
	}
	protected override void Init()
	{
		base.Init();
		// Resetting here restarts the falling phase whenever Init runs again.
		_RocketStarted = false;
		_VerticalSpeed = initialVerticalSpeed;
	}
	protected override void ProcessTimer()
	{
		base.ProcessTimer();
		if (!_RocketStarted && _Timer > rocketStartTime)
		{
			StartRocket();
		}
	}
	private void ApplyGravity()
	{
		// With initialVerticalSpeed 5, vertical speed reaches zero after about 0.51 seconds and
		// then turns downward.
		_VerticalSpeed -= 9.8f * Time.deltaTime * _TimeRatio;
		transform.position += Vector3.up * Time.deltaTime * _TimeRatio * _VerticalSpeed;
	}
	private void StartRocket()
	{
		_RocketStarted = true;
		basicParam.Speed = rocketSpeed;
		movementType = LoF.projectileMovement.TowardTarget;
	}
	private float GetRotationSpeed()
	{
		if (differentHardRotationSpeed && scr_GameManager.Instance.currentDifficulty == Difficulty.HardcoreMode)
		{
			return hardRotationSpeed;
		}
		return rotationSpeed;
	}
	protected override void TurnTowardTarget(Vector3 targetPos)
	{
		// Turn rate grows by 1 per second after the rocket starts: 2 seconds in it is 3 times the
		// base.
		float turnRate = 1f + (_Timer - rocketStartTime) * 1f;
		Vector3 dir = targetPos - transform.position;
		dir.Normalize();
		float angle = Mathf.Acos(Mathf.Clamp(Vector3.Dot(tr.forward, dir), -1f, 1f)) * Mathf.Rad2Deg;
		float side = Vector3.Cross(transform.forward, dir).y > 0f ? 1f : -1f;
		// With rotation speed 90, turn rate 3 and 60 frames per second, each frame turns at most
		// 4.5 degrees; a smaller remaining angle is turned all at once.
		if (rotateTowardTarget && angle > GetRotationSpeed() * turnRate * Time.deltaTime * _TimeRatio)
		{
			tr.Rotate(Vector3.up * side, GetRotationSpeed() * turnRate * Time.deltaTime * _TimeRatio);
		}
		else
		{
			tr.Rotate(Vector3.up * side, angle);
		}
	}
}
