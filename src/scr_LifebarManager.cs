/*
 * Mirrors the avatar's health on a segmented UI bar, one part per health point. Update polls the
 * avatar's MaxHealth, its HeavenOrHell flag and the Health resource. A change in max health
 * rebuilds the bar through the panel manager, optionally behind a timed max-health effect, and a
 * change in health is animated one point at a time. _FXAlreadyPlaying gates that stepping:
 * ChangeCurrentHealth does nothing while it is set, and it is cleared after hpChangeDelay of
 * unscaled time or when a part's tween ends. ResetMaterials recolors every part from currentLife
 * and currentMaxLife, and StopPreviousFX cancels coroutines and restores the effects and head
 * position.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
    
public class scr_LifebarManager : MonoBehaviour 
{
    public float barLength = 20f;
    public float maxWidth;

    public float spaceBetweenPart;
    public GameObject lifebarPartPrefab;

    public Material whiteMat;
    public Material redMat;
    public Material hitMat;
    public Material healMat;
    public GameObject hurtFX;
    public GameObject healFX;
    public GameObject characterHead;
    public float hurtFXTime;
    public float healFXTime;
    public float shakeTime;
    public float hpChangeDelay;

    public GameObject maxHealthFX_Aeon;
    public GameObject maxHealthFX_BigMo;
    public GameObject maxHealthFX_Mukai;
    public GameObject maxHealthFX_Rasimov;
    public float timeBeforeWhiteOut;
    public float maxHealthFXDuration;
    
    /// <summary>
    /// Cached copy of the avatar flag; while it is set, every part uses hitMat.
    /// </summary>
    private bool _HeavenOrHell;
    /// <summary>
    /// Set while a max-health change is in progress; Update skips all syncing while it is set.
    /// </summary>
    private bool _ChangingMaxHealth;
    /// <summary>
    /// Set while one health step is animating; it blocks the next step.
    /// </summary>
    private bool _FXAlreadyPlaying;
    private Vector3 _HeadStartPos;

    private List<GameObject> _LifebarPartList = new List<GameObject>();

    public int currentMaxLife { get; private set; }//Old Lifebar currentHealth
    public int currentLife { get; private set; } //Lifebar currentHealth

    public List<GameObject> lifebarPartList
    {
        get
        {
            return _LifebarPartList;
        }
        set
        {
            _LifebarPartList = value;
        }
    }

    // Use this for initialization
    void Start()
    {
        // Registers this bar, starts it full at the avatar's current MaxHealth and keeps the
        // head's rest position for PlayShake.
        scr_GOList.Instance.SetLifebar(this.gameObject);
        currentMaxLife = scr_GOList.Instance.GetCurrentAvatarScript().MaxHealth;
        currentLife = currentMaxLife;
        _HeadStartPos = characterHead.transform.localPosition;
        scr_PanelManager.Instance.CreateLifebar(this);
    }

    // Update is called once per frame
    void Update()
    {
        if (_ChangingMaxHealth) return;

        int maxLife = scr_GOList.Instance.GetCurrentAvatarScript().MaxHealth;
        // A max change takes priority and ends the frame; the effect plays only for an increase.
        if (maxLife != currentMaxLife)
        {
            ChangeMaxHealth(maxLife > currentMaxLife);
            ResetMaterials();
            return;
        }
        else if (_HeavenOrHell != scr_GOList.Instance.GetCurrentAvatarScript().HeavenOrHell)
        {
            _HeavenOrHell = scr_GOList.Instance.GetCurrentAvatarScript().HeavenOrHell;
            ResetMaterials();
        }
        // Any health difference is stepped by ChangeCurrentHealth, one point per call.
        int remainedHealth = scr_ResourceManager.Instance.GetResource(LoF.resourceType.Health);
        if (remainedHealth != currentLife)
        {
            ChangeCurrentHealth(remainedHealth);
        }
    }

    void OnEnable()
    {
        if(_ChangingMaxHealth)
        {
            DoChangeMaxHealth();
        }
    }

    void OnDisable()
    {
        // Cleared before StopPreviousFX so that call does not rebuild the bar as a pending change.
        _ChangingMaxHealth = false;
        StopPreviousFX();
        StopAllCoroutines();
    }

    public void ChangeMaxHealth(bool playFX)
    {
        StopPreviousFX();
        _ChangingMaxHealth = true;
        UIPanel loadingPanel = scr_PanelManager.Instance.GetPanel("TutoLoading");
        // The effect is skipped while the tutorial loading panel exists, and the bar then updates
        // at once.
        if (playFX && loadingPanel == null)
        {
            ShowMaxHealthFX();
        }
        else
        {
            DoChangeMaxHealth();
            _ChangingMaxHealth = false;
        }
    }

    public GameObject GetMaxHealthFX()
    {
        switch(scr_GOList.Instance.currentCharacter)
        {
            // Aeon's effect also covers any character not listed.
            case LoF.CharacterEnum.Aeon:
            default:
                return maxHealthFX_Aeon;
            case LoF.CharacterEnum.BigMo:
                return maxHealthFX_BigMo;
            case LoF.CharacterEnum.Mukai:
                return maxHealthFX_Mukai;
            case LoF.CharacterEnum.Rasimov:
                return maxHealthFX_Rasimov;
        }
    }

    public void ShowMaxHealthFX()
    {
        LoF_AudioUtilities.PlaySFX(LoF_AudioManager.Instance.uiSFX.maxHealthIncrease);
        // Switching off and then on restarts the effect object if it was already active.
        GetMaxHealthFX().SetActive(false);
        GetMaxHealthFX().SetActive(true);
        StartCoroutine(MaxHealthFXTimer());
    }

    IEnumerator MaxHealthFXTimer()
    {
        float whiteOutTime = Time.time + timeBeforeWhiteOut;
        float endingTime = Time.time + maxHealthFXDuration;

        while (Time.time < whiteOutTime)
        { 
            yield return null;
        }
        // Rebuilds at the new max at white-out time, waits a frame, then recolors.
        DoChangeMaxHealth();
        yield return null;
        int newLife = scr_ResourceManager.Instance.GetResource(LoF.resourceType.Health);
        ResetMaterials();
        // Each ChangeCurrentHealth call moves currentLife one point before its coroutine first
        // yields, so clearing the flag on each pass steps straight to newLife within this frame;
        // the loop stops if a call makes no progress.
        while(currentLife != newLife)
        {
            int previousCurrentLife = currentLife;
            _FXAlreadyPlaying = false;
            ChangeCurrentHealth(newLife);
            if(previousCurrentLife == currentLife)
            {
                break;
            }
        }
        while (Time.time < endingTime)
        {
            yield return null;
        }
        // Update resumes syncing only after maxHealthFXDuration.
        _ChangingMaxHealth = false;
        GetMaxHealthFX().SetActive(false);
        ResetMaterials();
    }

    void DoChangeMaxHealth()
    {
        currentMaxLife = scr_GOList.Instance.GetCurrentAvatarScript().MaxHealth;
        scr_PanelManager.Instance.CreateLifebar(this);
    }

    void ChangeCurrentHealth(int newLife)
    {
        if (_FXAlreadyPlaying) return;
        _FXAlreadyPlaying = true;
        UIPanel loadingPanel = scr_PanelManager.Instance.GetPanel("TutoLoading");
        // Updates at once when the tutorial loading panel exists or the avatar was just
        // resurrected; the resurrection flag is consumed here.
        bool instantMaj = loadingPanel != null || scr_GOList.Instance.GetCurrentAvatarScript().isRessurected;
        scr_GOList.Instance.GetCurrentAvatarScript().isRessurected = false;
        if (instantMaj)
        {
            currentLife = newLife;
            ResetMaterials();
            _FXAlreadyPlaying = false;
        }
        else//lapse entre 2 affichages
        {
            StartCoroutine(ChangeCurrentHealthCo(newLife));
        }
    }

    IEnumerator ChangeCurrentHealthCo(int newLife)
    {
        int oldLife = currentLife;
        // Moves only one point per call: health going from 5 to 3 shows 4 now and 3 on a later
        // Update, once the flag clears.
        if (currentLife > newLife)
        {
            currentLife -= 1;
        }
        if (currentLife < newLife)
        {
            currentLife += 1;
        }

        // Clears the flag after hpChangeDelay even if the tween lasts longer.
        StartCoroutine(WaitPLayingFXDelay());

        int diff = oldLife - currentLife;
        if (diff > 0)//down
        {
            StartCoroutine(PlayHurtFX());//fx

            for (int i = 1; i < diff; i++)//indicateurs
            {
                StartCoroutine(PlayTween(oldLife - i, true));
            }
                        
            // Tweens the part that was just lost; going from 5 to 4 plays part index 4.
            yield return StartCoroutine(PlayTween(oldLife - diff, true));
        }

        if (diff < 0)//heal
        {
            diff = -diff;
            // No heal effect plays during a max-health change.
            if (!_ChangingMaxHealth)
            {
                StartCoroutine(PlayHealFX());
            }

            for (int i = diff; i > 1; i--)
            {
                StartCoroutine(PlayTween(currentLife - i, false));
            }
                        
            // Tweens the part that was just filled; going from 3 to 4 plays part index 3.
            yield return StartCoroutine(PlayTween(currentLife - 1, false));
        }

        // Waits for the step to finish before recoloring, unless the list is empty.
        while (_FXAlreadyPlaying)
        {
            yield return null;
        }

        if(lifebarPartList.Count > 0)
        {
            ResetMaterials();
        }
    }

    IEnumerator WaitPLayingFXDelay()
    {
        float timer = 0;
        while (timer < hpChangeDelay)
        {
            yield return null;
            timer += Time.unscaledDeltaTime;
        }
        _FXAlreadyPlaying = false;
    }

    void ResetMaterials()
    {
        // Needs at least currentMaxLife parts. A max of 5 with life 3 makes parts 0 to 2 white and
        // parts 3 to 4 red.
        for (int i = 0; i < currentMaxLife; i++)
        {
            if (_HeavenOrHell)
            {
                lifebarPartList[i].GetComponent<UITexture>().material = hitMat;
            }
            else if (i < currentLife)
            {
                lifebarPartList[i].GetComponent<UITexture>().material = whiteMat;
            }
            else
            {
                lifebarPartList[i].GetComponent<UITexture>().material = redMat;
            }
        }    
    }

    IEnumerator PlayTween(int index, bool isHurt)
    {
        if (index >= lifebarPartList.Count) yield break;
        UITexture tex = lifebarPartList[index].GetComponent<UITexture>();
        if(isHurt)
        {
            tex.material = hitMat;
        }
        else
        {
            tex.material = whiteMat;
        }
        tex.pivot = UIWidget.Pivot.Center;
        // Centred pivot and raised depth, so the scaling part grows around its middle and draws
        // over its neighbours.
        tex.depth = 2021;
       
        TweenScale tween = tex.GetComponent<TweenScale>();
        if (tween != null)
        {
            tween.ResetToBeginning();
            tween.PlayForward();
        }

        // Without a TweenScale, the flag clears on the next frame.
        yield return new WaitForSeconds(tween != null ? tween.duration : 0f);

        _FXAlreadyPlaying = false;
    }

    IEnumerator PlayHurtFX()
    {
        // The flash shows only at normal time scale; the shake runs regardless, on unscaled time.
        if (Time.timeScale == 1)
        {
            hurtFX.SetActive(true);
        }
        StartCoroutine(PlayShake(shakeTime));
        yield return new WaitForSeconds(hurtFXTime);
        hurtFX.SetActive(false);
    }

    IEnumerator PlayHealFX()
    {
        if (Time.timeScale == 1)
        {
            healFX.SetActive(true);
        }
        yield return new WaitForSeconds(healFXTime);
        healFX.SetActive(false);
    }

    IEnumerator PlayShake(float playTime)
    {
        float startTime = Time.unscaledTime;
        while (Time.unscaledTime - startTime < playTime)
        {
            // Random.Range with ints excludes the upper bound, so each offset is from -5 to 4.
            characterHead.transform.localPosition = new Vector3(_HeadStartPos.x + Random.Range(-5,5), _HeadStartPos.y + Random.Range(-5,5), _HeadStartPos.z);
            yield return null;
        }
        characterHead.transform.localPosition = _HeadStartPos;
    }

    void StopPreviousFX()
    {
        // Completes a pending max change first so the bar is not left at the old size.
        StopAllCoroutines();
        if (_ChangingMaxHealth)
        {
            DoChangeMaxHealth();
        }
        GetMaxHealthFX().SetActive(false);
        _ChangingMaxHealth = false;
        _FXAlreadyPlaying = false;
        hurtFX.SetActive(false);
        healFX.SetActive(false);
        characterHead.transform.localPosition = _HeadStartPos;
    }
}
