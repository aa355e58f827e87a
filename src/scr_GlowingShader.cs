using UnityEngine;

public class scr_GlowingShader : MonoBehaviour {

	public int matId;

	private Renderer _Rend;

	public float timeRatio;

	// Use this for initialization
	void Start () {
		_Rend = GetComponent<Renderer>();
	}

	// Update is called once per frame
	void Update () {
        if (!_Rend) {
            _Rend = GetComponent<Renderer>();
        }

		// Maps the sine to 0..1; one full pulse takes 2π/timeRatio seconds, about 6.3 s at a ratio
		// of 1.
		float glowIntensity = Mathf.Sin(Time.time * timeRatio) * 0.5f + 0.5f;

		_Rend.materials[matId].SetFloat("_GlowIntensity", glowIntensity);
	}
}
