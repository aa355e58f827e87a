/*
 * Drives one shader float, or the alpha of one color, on a renderer's material from a curve over
 * the time since the component was last enabled.
 */
using UnityEngine;

public class scr_ShaderController : MonoBehaviour {
	public Renderer affectedRenderer;
	public int materialId;
	public bool colorAlpha;
	public string floatName;
	public float topValue = 1;	
	public AnimationCurve floatCurve;
	public float floatDelay;

	float _StartTime;

	void OnEnable () {
		_StartTime = Time.time;
	}
	
	// Update is called once per frame
	void LateUpdate () {
		if (!affectedRenderer) {
			Debug.LogError("Error 82 : no renderer to affect");
			// Disabling the component stops this error from repeating on every frame.
			enabled = false;
			return;
		}

		if (!string.IsNullOrEmpty(floatName)) {
			// The ratio is elapsed time over floatDelay: with floatDelay 2, one second after
			// OnEnable the curve is read at 0.5 and then scaled by topValue.
			float ratio = (Time.time - _StartTime) / floatDelay;
			float floatV = floatCurve.Evaluate(ratio) * topValue;

			if (colorAlpha) {

				Color col = affectedRenderer.materials[materialId].GetColor(floatName);
				col.a = floatV;
				affectedRenderer.materials[materialId].SetColor(floatName, col);
			} else {
				affectedRenderer.materials[materialId].SetFloat(floatName, floatV);
			}
		}
	}
}
