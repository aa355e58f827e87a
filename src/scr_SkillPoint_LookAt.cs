/*
 * Turns this object to face the UICamera3D object every frame.
 */
using UnityEngine;

public class scr_SkillPoint_LookAt : MonoBehaviour {
	private Transform _Tr;
	private GameObject _Cam3d;
	
	void Start()
	{
		_Tr = transform;
		_Cam3d = GameObject.Find("UICamera3D");
	}
	
	void Update()
	{
		_Tr.LookAt(_Cam3d.transform);
	}
}
