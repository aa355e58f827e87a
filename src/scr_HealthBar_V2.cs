using UnityEngine;

/// <summary>
/// World-space bar above an enemy or a cinematic pillar: the fill is scaled along X to the value
/// shown, and the bar faces the camera unless dontLookAt is set.
/// </summary>
public class scr_HealthBar_V2 : MonoBehaviour
{
	public Transform fill;
	public Renderer fillRenderer;
	public Material heavenOrHellMaterial;
	public GameObject regenIndicator;
	public GameObject bossRegenIndicator;

	public bool dontLookAt;

	Transform _Tr;
	Vector3 _FillScale;

	void Awake()
	{
		_Tr = transform;
		_FillScale = fill.localScale;
	}

	void LateUpdate()
	{
		if (!dontLookAt)
		{
			_Tr.rotation = scr_GOList.Instance.GetCameraScript().MyCamera.transform.rotation;
		}
	}

	/// <summary>
	/// ratio is the part of the bar to fill, from 0 to 1.
	/// </summary>
	public void SetBar(float ratio)
	{
		fill.localScale = new Vector3(_FillScale.x * Mathf.Clamp01(ratio), _FillScale.y, _FillScale.z);
	}

	/// <summary>
	/// Shows the regeneration mark while the owner heals; minibosses have their own mark.
	/// </summary>
	public void SetRegen(bool boss, bool regenerating)
	{
		if (regenIndicator)
		{
			regenIndicator.SetActive(regenerating && !boss);
		}
		if (bossRegenIndicator)
		{
			bossRegenIndicator.SetActive(regenerating && boss);
		}
	}

	/// <summary>
	/// One-hit mode: the fill takes the heaven-or-hell look.
	/// </summary>
	public void SetHeavenOrHell()
	{
		if (fillRenderer && heavenOrHellMaterial)
		{
			fillRenderer.material = heavenOrHellMaterial;
		}
	}
}
