/*
 * Feeds unscaled time into the material's _CurrentTime each frame, so the shader animates even
 * when the time scale is zero.
 */
using UnityEngine;

public class scr_UnscaledShader : MonoBehaviour {

	public int matId;
	private Renderer _Rend;
	private Material _Mat;

	public bool matChangeDynamicaly = false;

	// Use this for initialization
	void Start () {
		_Rend = GetComponent<Renderer>();
		_Mat = _Rend.materials[matId];
	}
	
	// Update is called once per frame
	void Update () {
        if (!_Rend) {
            _Rend = GetComponent<Renderer>();
        }
		// When set, the material is fetched again each frame instead of using the one cached in
		// Start.
		if(matChangeDynamicaly){
			_Rend.materials[matId].SetFloat("_CurrentTime", Time.unscaledTime);
		}else{
			_Mat.SetFloat("_CurrentTime", Time.unscaledTime);
		}
	}
}
