/*
 * Fades the material's "strength" value between zero and maxStrength over delay seconds, forward
 * or in reverse, and can deactivate its object when a fade ends. Enabling resets progress to zero
 * and the direction to forward, and disabling sets strength back to zero.
 */
using UnityEngine;

public class scr_GrayingShader : MonoBehaviour
{
    public bool disableOnEnd;
    public bool disableOnReverseEnd;

    private float _StartTime;

    private Renderer _Rend;

    public bool unscaledTime = true;
    public float delay = 1f;
    public float maxStrength = 2f;

    public bool reverse;
    private float _T;

    void Awake()
    {
        _Rend = GetComponent<Renderer>();
    }

    public void Reset()
    {
        _T = 0f;
        reverse = false;
    }

    void OnEnable()
    {
        Reset();
    }

    void OnDisable()
    {
        _Rend.material.SetFloat("strength", 0.0f);
    }

    void Update()
    {
        // Each frame adds elapsed time divided by delay, so with delay 1 and maxStrength 2 the
        // strength climbs from 0 to 2 in one second.
        float deltaT = (unscaledTime ? Time.unscaledDeltaTime : Time.deltaTime) / delay;
        _T += reverse ? -deltaT : deltaT;
        _T = Mathf.Clamp01(_T);

        _Rend.material.SetFloat("strength", _T * maxStrength);

        if(disableOnEnd && !reverse && _T >= 1f)
        {
            gameObject.SetActive(false);
        }
        else if(disableOnReverseEnd && reverse && _T <= 0f)
        {
            gameObject.SetActive(false);
        }
    }
}
