/*
 * Controls the look of a companion spirit: which of three masks shows, which material its
 * renderers use, and how visible it is. Visibility is a 0 to 1 value that scales
 * defaultShadowWalkColor, including its alpha, before the color is pushed to every renderer.
 * SetVisibility snaps to a level and can schedule a return to defaultVisibility, while Update
 * eases toward _VisibilityGoal. startMobility, StartRelic and Attack each combine a level, a mask
 * and a material.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class scr_MukaiAttackSpirit : MonoBehaviour {

    public scr_Avatar avatar;
    public List<Renderer> renderers;
    public GameObject attackMask;
    public GameObject mobilityMask;
    public GameObject relicMask;
    public GameObject link;

    public float defaultVisibility = .2f;
    public float visibileVisibility = .8f;
    public float attackingVisibilityDelay = 1;
    public float snipeVisibilityDelay = 1.5f;
    public string shaderColorName;
    public float visibilityChangeSpeed = 4;
    private float _CurrentVisibility;
    private float _VisibilityGoal;

    public Material shadowWalkMaterial;
    public Material glyphMaterial;
    public Material basicAttackMaterial;
    public Color defaultShadowWalkColor;
    public Color defaultGlyphColor;
    public Color defaultBasicAttackColor;

    public GameObject deathFxPrefab;
    public Transform deathFxDummy;

    /// <summary>
    /// Pending delayed reset, kept so that a newer one can cancel it.
    /// </summary>
    private Coroutine _VisibilityReset;

    private void ShootRelic()
    {
        avatar.SendMessage("ShootRelic");
    }

    private void StopRelicHandFX()
    {
        avatar.SendMessage("StopRelicHandFX");
    }

    public void OnDie()
    {
        scr_Pooler.instance.InstantiateFXFromPool(deathFxPrefab, deathFxDummy, false, 2);
    }

    void Update()
    {
        if (_CurrentVisibility != _VisibilityGoal)
        {
            // Moves at most visibilityChangeSpeed per second: going from 0.8 to 0.2 at speed 4
            // takes 0.15 seconds.
            float moveAmount = visibilityChangeSpeed * Time.deltaTime * scr_GOList.Instance.GetCurrentAvatarScript().GetReverseTimeRatio();
            float diffVisibility = _VisibilityGoal - _CurrentVisibility;

            // Snaps when within one step, so the value never overshoots.
            if (Mathf.Abs(diffVisibility) < moveAmount)
            {
                _CurrentVisibility = _VisibilityGoal;
            }
            else
            {
                _CurrentVisibility += (diffVisibility > 0 ? 1 : -1) * moveAmount;
            }
            UpdateVisibility();
        }
    }

    void OnEnable()
    {
        ResetVisibility();
        link.SetActive(false);
    }

    public void Disappear()
    {
        _VisibilityGoal = 0;
    }

    public void ResetVisibility()
    {
        SetVisibility(defaultVisibility);
    }

    public void startMobility()
    {
        SetVisibility(visibileVisibility);
        SetMask(2);
        SetMaterial(shadowWalkMaterial);
        link.SetActive(true);
    }

    public void endMobility()
    {
        // Only the goal changes, so the spirit fades out instead of snapping.
        _VisibilityGoal = defaultVisibility;
        link.SetActive(false);
    }

    public void StartRelic(bool snipe)
    {
        float time = snipe ? snipeVisibilityDelay : attackingVisibilityDelay;
        SetVisibility(visibileVisibility, time);
        SetMask(1);
        SetMaterial(glyphMaterial);
    }

    public void Attack()
    {
        SetVisibility(visibileVisibility, attackingVisibilityDelay);
        SetMask(0);
        SetMaterial(basicAttackMaterial);
    }

    /// <summary>
    /// 0 shows the attack mask, 1 the relic mask and 2 the mobility mask; any other value hides all
    /// three.
    /// </summary>
    public void SetMask(int mask)
    {
        attackMask.SetActive(mask == 0);
        relicMask.SetActive(mask == 1);
        mobilityMask.SetActive(mask == 2);
    }

    public void SetMaterial(Material newMat)
    {
        foreach (Renderer r in renderers)
        {
            r.material = newMat;
        }
    }
    
    public void SetVisibility(float visibility, float time = 0)
    {
        _CurrentVisibility = visibility;
        _VisibilityGoal = visibility;
        UpdateVisibility();
        if (time > 0)
        {
            ResetVisibilityGoalIn(time);
        }
    }

    public void ResetVisibilityGoalIn(float time)
    {
        // Only the latest delay counts; an earlier pending reset is cancelled.
        if (_VisibilityReset != null) StopCoroutine(_VisibilityReset);
        _VisibilityReset = StartCoroutine(SetVisibilityIn(defaultVisibility, time));
    }

    IEnumerator SetVisibilityIn(float visibility, float time)
    {
        yield return new WaitForSeconds(time);
        _VisibilityGoal = visibility;
        _VisibilityReset = null;
    }

    public void UpdateVisibility()
    {
        // Lerps from transparent black, so visibility 0 is fully transparent and 1 gives
        // defaultShadowWalkColor.
        Color newColor = Color.Lerp(new Color(0, 0, 0, 0), defaultShadowWalkColor, _CurrentVisibility);

        foreach (Renderer r in renderers)
        {
            r.material.SetColor(shaderColorName, newColor);
        }
    }
}
