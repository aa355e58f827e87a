using UnityEngine;

/// <summary>
/// The mobility gauge of the HUD: its icon is drawn with the cancel outline while the power can be
/// cancelled, and greyed while it has no charge or a thief holds it.
/// </summary>
public class scr_HUDMobility : scr_HUDPower
{
	public Renderer icon;
	public Material iconMaterial;
	public Material noChargeMaterial;
	public Material outlineMaterial;
	public Material cancelOutlineMaterial;
	/// <summary>Carries a scr_StolenPowerMover: the power flying from the avatar to the thief.</summary>
	public GameObject stolenPowerPrefab;

	private bool _Stolen;

	public void PowerGetStolen(GameObject thief)
	{
		_Stolen = true;
		SetMaterials();
		Instantiate(stolenPowerPrefab).GetComponent<scr_StolenPowerMover>().endPoint = thief.transform;
	}

	public void PowerReturn()
	{
		_Stolen = false;
		SetMaterials();
	}

	protected override void SetMaterials()
	{
		icon.materials = new[] { _NoCharge || _Stolen ? noChargeMaterial : iconMaterial, _CanCancel ? cancelOutlineMaterial : outlineMaterial };
	}
}
