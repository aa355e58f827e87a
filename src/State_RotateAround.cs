using LoF;
using UnityEngine;

/// <summary>
/// Minion state: circles its spawner (the mother) at a set radius, chasing a point that turns
/// around it at angularSpeed degrees per second.
/// </summary>
public class State_RotateAround : scr_BehaviorState
{
	[System.Serializable]
	public class Parameters
	{
		public float radius = 3f;
		public float angularSpeed = 90f;
		[HideInInspector]
		public GameObject _Mother;
	}

	public Parameters parameters = new Parameters();

	float _Angle;

	public State_RotateAround() { }

	public override string MyName { get { return "Rotate Around State"; } }

	/// <summary>
	/// Called by the spawner right after it creates this minion.
	/// </summary>
	public void SetParentCenter(GameObject mother)
	{
		parameters._Mother = mother;
	}

	public override void StartBehavior()
	{
		base.StartBehavior();

		// The orbit starts from the minion's current bearing around the mother, so it doesn't jump.
		if (parameters._Mother)
		{
			Vector3 fromMother = tr.position - parameters._Mother.transform.position;
			_Angle = Mathf.Atan2(fromMother.z, fromMother.x) * Mathf.Rad2Deg;
		}
	}

	public override BehaviorUpdateResult UpdateBehavior()
	{
		if (!parameters._Mother)
		{
			return BehaviorUpdateResult.FAILURE;
		}

		_Angle += parameters.angularSpeed * scr_NmeMain.SelfDeltaTime * _MyParentNmeScript.SlowdownRatio;

		float rad = _Angle * Mathf.Deg2Rad;
		Vector3 point = parameters._Mother.transform.position + new Vector3(Mathf.Cos(rad), 0f, Mathf.Sin(rad)) * parameters.radius;
		Vector3 dir = point - tr.position;
		dir.y = 0f;

		if (!dontLookAtDuringState)
		{
			RotateTowards(dir);
		}
		_MyParentNmeScript.direction = dir.normalized * _MyParentNmeScript.movingParameters.Speed * _MyParentNmeScript.SlowdownRatio;

		return BehaviorUpdateResult.SUCCESS;
	}
}
