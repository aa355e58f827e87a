/*
 * Drives the material's "strength" from an AnimationCurve, read at the unscaled seconds since
 * enabling divided by curveDelay. Disabling resets strength to zero.
 */
using UnityEngine;

public class scr_HardToKillGrayingShader : MonoBehaviour
{ 
    public AnimationCurve curve;
    public float curveDelay;
    public float maxStrength = 2f;

    private float _StartTime;
    private Renderer _Rend;

    void Awake()
    {
        _Rend = GetComponent<Renderer>();
    }

    void OnEnable()
    {
        _StartTime = Time.unscaledTime;
    }

    void OnDisable()
    {
        _Rend.material.SetFloat("strength", 0.0f);
    }

    void Update()
    {
        // With curveDelay 2, the curve is read at 0.5 one second after enabling.
        _Rend.material.SetFloat("strength", curve.Evaluate((Time.unscaledTime - _StartTime) / curveDelay));
    }
}
