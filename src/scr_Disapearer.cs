/*
 * Fades a renderer by writing baseColor into a material colour property each frame, with alpha
 * taken from matAlphaCurve at the time elapsed since Awake divided by disapearingTime.
 */
using UnityEngine;


public class scr_Disapearer : MonoBehaviour {
    public new Renderer renderer;
    public Color baseColor;
    public AnimationCurve matAlphaCurve;
    public float disapearingTime;
    float _StartTime;
    public string colorName = "_TintColor";

	// Use this for initialization
	void Awake () {
	    if(renderer == null)
        {
            Debug.LogError("No renderer set on the disapearer");
            this.enabled = false;
        }

        _StartTime = Time.time;
	}
	
	// Update is called once per frame
	void Update () {
        Color c = baseColor;
        float lerpValue = (Time.time - _StartTime) / disapearingTime;
        c.a = matAlphaCurve.Evaluate(lerpValue);
        renderer.material.SetColor(colorName, c);
	}
}
