using LoF;
using UnityEngine;

/// <summary>
/// Vortex of the burst power: for the power's duration it draws the enemies within its radius
/// toward its centre, then vanishes as the delayed burst goes off.
/// </summary>
public class scr_Vortex : MonoBehaviour
{
	/// <summary>
	/// Units per second an enemy is drawn.
	/// </summary>
	public float pullSpeed = 4f;
	float _Duration;
	float _Radius;
	float _Timer;

	public void DataLoad(scr_MobilityBurstVortex param)
	{
		_Duration = param.duration;
		_Radius = param.radius;
	}

	void Update()
	{
		float dt = Time.deltaTime * scr_GOList.Instance.GetCurrentAvatarScript().GetReverseTimeRatio();
		_Timer += dt;
		if (_Timer > _Duration)
		{
			Destroy(gameObject);
			return;
		}
		foreach (scr_NmeMain nme in scr_GOList.Instance.GetNmesWithinRadius(transform.position, _Radius))
		{
			if (!nme || nme.generalParameters.pushbackType == creaturePushbackType.immovable)
			{
				continue;
			}
			// The short vortex buff, renewed every frame, stops drawn enemies pushing each other apart.
			nme.AddBuff(new Nme_BuffItem_Vortex("Vortex", 0.1f), true, true);
			Vector3 toCentre = transform.position - nme.tr.position;
			toCentre.y = 0f;
			nme.tr.position += Vector3.ClampMagnitude(toCentre, pullSpeed * dt);
		}
	}
}
