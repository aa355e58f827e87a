using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The glyph (relic) gauge of the HUD: the 3D mesh of the equipped relic, drawn with the material
/// of its tier, the cancel outline and the no-charge look, which also shows while a thief holds
/// the power.
/// </summary>
public class scr_HUDGlyphs : scr_HUDPower
{
	[System.Serializable]
	public class Meshes
	{
		public string relicName;
		public GameObject mesh;
	}

	public List<Meshes> meshList = new List<Meshes>();
	public Transform meshDummy;
	/// <summary>Tier 1 to 3 materials, in that order.</summary>
	public Material[] tierMaterials = new Material[3];
	public Material outlineMaterial;
	public Material cancelOutlineMaterial;
	public Material noChargeMaterial;
	/// <summary>Carries a scr_StolenPowerMover: the power flying from the avatar to the thief.</summary>
	public GameObject stolenPowerPrefab;

	private Renderer _Mesh;
	private int _Tier = 1;
	private bool _Stolen;

	/// <summary>
	/// An unknown relic name keeps the current mesh.
	/// </summary>
	public void ChangeMesh(string relicName, int tier)
	{
		Meshes entry = meshList.Find(m => m.relicName == relicName);
		if (entry == null)
			return;

		if (_Mesh)
			Destroy(_Mesh.gameObject);
		GameObject mesh = Instantiate(entry.mesh, meshDummy);
		mesh.layer = meshDummy.gameObject.layer;
		_Mesh = mesh.GetComponent<Renderer>();
		_Tier = Mathf.Clamp(tier, 1, 3);
		SetMaterials();
	}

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
		if (!_Mesh)
			return;

		_Mesh.materials = new[] { _NoCharge || _Stolen ? noChargeMaterial : tierMaterials[_Tier - 1], _CanCancel ? cancelOutlineMaterial : outlineMaterial };
	}
}
