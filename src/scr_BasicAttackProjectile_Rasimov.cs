/*
 * Drives a flying basic-attack projectile whose look is one of four child visuals chosen by state,
 * and whose reach is randomized on each spawn from the pool. SetMaterial picks the visual through
 * SetProj, which also records that visual's particle systems; PoolStart then rescales those
 * particles' lifetime to the randomized range.
 */
using UnityEngine;

public class scr_BasicAttackProjectile_Rasimov : scr_BasicAttackProjectile
{
	public GameObject projNormal;
	public GameObject projSpectral;
	public GameObject projAmplified;
	public GameObject projPowered;
	public float fadingDist = 2f;
	public float minFade = 0.3f;
	private ParticleSystem[] _CurrentParticleSystems;
	private ParticleSystem.Particle[] _Particles;
	/// <summary>
	/// -1 means no visual is active yet.
	/// </summary>
	private int _CurrentProjId = -1;
	private float _MaxRange;
	protected override void Awake()
	{
		base.Awake();
		projNormal.SetActive(false);
		projSpectral.SetActive(false);
		projAmplified.SetActive(false);
		projPowered.SetActive(false);
	}
	public override void PoolStart()
	{
		float durationRandom = (scr_BasicAttackProjectile.param as BasicAttack_Rasimov).durationRandom;
		// A durationRandom of 0.2 multiplies the base range by a random factor between 0.8 and
		// 1.2.
		_MaxRange = base.GetMaxRange() * (1f + Random.Range(0f - durationRandom, durationRandom));
		// _MaxRange is set before base.PoolStart, so the GetMaxRange override already returns the
		// new value while the base call runs.
		base.PoolStart();
		ParticleSystem[] currentParticleSystems = _CurrentParticleSystems;
		foreach (ParticleSystem particleSystem in currentParticleSystems)
		{
			// Lifetime equals travel time to the end of the range: range 10 at speed 20 gives 0.5
			// seconds.
			particleSystem.startLifetime = GetMaxRange() / GetSpeed();
		}
	}
	protected override float GetMaxRange()
	{
		return _MaxRange;
	}
	protected override void SetMaterial()
	{
		// Priority is powered, then amplified, then spectral, then normal.
		if (scr_BasicAttackProjectile.powers.lowHealthPowerup.IsPowered())
		{
			SetProj(3);
		}
		else if (amplified)
		{
			SetProj(2);
		}
		else if (IsSpectral())
		{
			SetProj(1);
		}
		else
		{
			SetProj(0);
		}
		if ((bool)piercingFX && piercingFX.activeSelf != IsPiercing())
		{
			piercingFX.SetActive(IsPiercing());
		}
	}
	private void SetProj(int id)
	{
		// Switching only on change avoids re-activating the same child and re-querying its
		// particle systems every call.
		if (id != _CurrentProjId)
		{
			ActivateProj(_CurrentProjId, active: false);
			ActivateProj(id, active: true);
			_CurrentProjId = id;
		}
	}
	private void ActivateProj(int id, bool active)
	{
		switch (id)
		{
		// The default branch covers id 0, the normal visual.
		default:
			projNormal.SetActive(active);
			if (active)
			{
				_CurrentParticleSystems = projNormal.GetComponentsInChildren<ParticleSystem>();
			}
			break;
		// The initial -1 has nothing to deactivate.
		case -1:
			break;
		case 1:
			projSpectral.SetActive(active);
			if (active)
			{
				_CurrentParticleSystems = projSpectral.GetComponentsInChildren<ParticleSystem>();
			}
			break;
		case 2:
			projAmplified.SetActive(active);
			if (active)
			{
				_CurrentParticleSystems = projAmplified.GetComponentsInChildren<ParticleSystem>();
			}
			break;
		case 3:
			projPowered.SetActive(active);
			if (active)
			{
				_CurrentParticleSystems = projPowered.GetComponentsInChildren<ParticleSystem>();
			}
			break;
		}
	}
}
