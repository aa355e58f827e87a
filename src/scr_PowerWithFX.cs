using UnityEngine;

/// <summary>
/// Power shown by an FX that follows the avatar while the power is active.
/// </summary>
[System.Serializable]
public class scr_PowerWithFX : scr_Power
{
	public GameObject fxPrefab;

	GameObject _Fx;

	protected bool IsFXShown { get { return _Fx && _Fx.activeSelf; } }

	public override void Initialize(scr_Avatar av)
	{
		Reset(av);
	}

	/// <summary>
	/// Shows the FX again on the avatar, creating it the first time.
	/// </summary>
	public override void Reset(scr_Avatar av)
	{
		if (!IsActive || !fxPrefab)
			return;

		if (!_Fx)
		{
			_Fx = Object.Instantiate(fxPrefab, av.tr.position, av.tr.rotation) as GameObject;
			_Fx.transform.parent = av.tr;
		}
		_Fx.SetActive(true);
	}

	public void HideFX()
	{
		if (_Fx)
			_Fx.SetActive(false);
	}

	public override void Unactivate(scr_Avatar av)
	{
		if (_Fx)
			Object.Destroy(_Fx);
	}
}
