/*
 * Scales a cinematic bar along one axis, horizontally when forSideBars is set and vertically
 * otherwise. SetNewSize either applies the size at once or animates it in a coroutine run on the
 * panel manager, and ResetCoroutine stops any running animation before each new change so two
 * never fight over the scale.
 */
using System.Collections;
using LoF;
using UnityEngine;

/// <summary>
/// Scr panel cinematic. Manages the cinematic black borders during dialogue.
/// </summary>
public class scr_Panel_Cinematic : MonoBehaviour 
{
    public bool forSideBars = false;

    private Coroutine _Coroutine = null;

    [Tooltip("Sidebar Only")]
    public float maxSize = 16f / 9f;
    [Tooltip("Sidebar Only")]
    public float minSize = 4f / 3f;

    public float defaultDuration = 0.3f;

    private float _CurrentSize = 1f;

    public float currScreenSize { get; set; }

    public float currentDuration { get; set; }


    private void Awake()
    {
        if (forSideBars)
        {
            currentDuration = defaultDuration;
        }
    }

    /// <summary>
    /// A zero delay or iOS-like behaviour applies the size instantly; a size equal to the current
    /// one only stops a running animation.
    /// </summary>
    public void SetNewSize(float newSize, float delay, CurveType curve = CurveType.SmoothLinear, bool unscaled = true)
    {
        ResetCoroutine();

        if(newSize == _CurrentSize)
        {
            return;
        }

        if (delay == 0f || scr_PerformanceManager.instance.BehaveLikeIOS)
        {
            SetSize(newSize);
        }
        else
        {
            // The handle is kept so ResetCoroutine can stop it on the same runner.
            _Coroutine = scr_PanelManager.Instance.StartCoroutine(SetNewSizeCo(newSize, delay, curve, unscaled));
        }
    }

    private void ResetCoroutine()
    {
        if (_Coroutine != null)
        {
            scr_PanelManager.Instance.StopCoroutine(_Coroutine);
            _Coroutine = null;
        }
    }

    public void ResetSize()
    {
        ResetCoroutine();

        SetSize(1);
    }

    private void SetSize(float size)
    {
        // Outside play mode the scale is left untouched.
        if (!Application.isPlaying)
        {
            return;
        }

        if (forSideBars)
        {
            transform.localScale = new Vector3(size, 1f, 1f);
        }
        else
        {
            transform.localScale = new Vector3(1f, size, 1f);
        }

        _CurrentSize = size;
    }

    public float GetCurrentSize()
    {
        return _CurrentSize;
    }

    private IEnumerator SetNewSizeCo(float newSize, float delay, CurveType curve, bool unscaled)
    {
        // Duration is at least 0.1 s; t rises by 1/delay per second, so delay 0.3 takes about 0.3
        // s, and clamping t ends exactly on newSize.
        delay = Mathf.Max(0.1f, delay);

        float t = 0f;
        float step = 1f / delay;
        float startSize = _CurrentSize;

        while (t < 1f)
        {
            yield return null;
            t += step * (unscaled ? Time.unscaledDeltaTime : Time.deltaTime);
            SetSize(Mathf.Lerp(startSize, newSize, curve.Get(Mathf.Clamp01(t))));
        }
    }
}
