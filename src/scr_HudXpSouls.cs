/*
 * Shows Rasimov's soul progress: a main bar that snaps to CurrentSouls/LevelUpSouls, an over bar
 * that eases toward it, a count label and a flash when souls rise. A drop in souls is treated as a
 * level-up. It stores the level index and shows the full effect. Once the card table state is
 * reached, it slides a card sprite onto the extra card deck, may add an upgrade card and spawns a
 * pooled level-up effect. Slide progress lives in fields so OnEnable can resume an unfinished
 * slide. The level-up flag and level index pass through save and load.
 */
using System.Collections;
using LoF;
using UnityEngine;

public class scr_HudXpSouls : MonoBehaviour
{
    public UIProgressBar soulsOverProgress;
    public UIProgressBar soulsProgress;
    public UILabel soulsCountLabel;
    public UISprite collectSoulsFX;
    public GameObject levelUpFX;
    private GameObject _LvlUpFX;
    public GameObject levelUpMovingPoint;
    public GameObject FullFX;
    public GameObject extraCardSprite;
    public float extraCardSlideTime = 1;
    public GameObject extraCardTrail;
    public TweenRotation extraCardtween;
    public Vector3 targetCardSize;
    public float lvlUpTableDelay = 1.3f;
    public float delayStartBarSlide;
    public float durationBarSlide;

    private bool _Active;
    private int _lastSoulCount;
    private bool _levelUp;
    private int _levelUpLevel;
    private Coroutine _OverBarSlider;
    private Coroutine _PlayFX;
    private Coroutine _CardSlide;

    private float _Step;
    /// <summary>
    /// A value of 1 means no slide is running; PlayLevelUpFX sets it to 0 to start and runs until
    /// it climbs back to 1.
    /// </summary>
    private float _SlideProgress = 1;
    private Vector3 _StartPos;
    private Vector3 _StartScreenPos;
    private Vector3 _TargetScreenPos;
    private Vector3 _StartScale;

    private void OnDisable()
    {
        // The pooled level-up effect is hidden and handed back to the pooler, so no instance stays
        // attached to the deck while this HUD is off.
        if (_LvlUpFX != null)
        {
            _LvlUpFX.SetActive(false);
            scr_Pooler.instance.ReturnFXToPool(_LvlUpFX, 0, false);
            _LvlUpFX = null;
        }
    }

    private void Start()
    {
        ProcessVisual();
    }

    public void SaveState(scr_SaveState save)
    {
        save.rasimovInLevelUpState = _levelUp;
        save.rasimovLevelUpLevelIndex = _levelUpLevel;
    }

    public void LoadState(scr_SaveState load)
    {
        _levelUp = load.rasimovInLevelUpState;
        _levelUpLevel = load.rasimovLevelUpLevelIndex;
        if (_levelUp)
        {
            FullFX.SetActive(true);
        }
    }

    private void OnEnable()
    {
        // An unfinished slide (handle still set, progress below 1) is restarted; PlayLevelUpFX
        // then skips its setup and continues from the stored progress and positions.
        if (_CardSlide != null && _SlideProgress < 1)
        {
            scr_Level lvl = scr_GameManager.Instance.currentGameState as scr_Level;
            if (lvl == null || lvl.cardTable == null)
            {
                return;
            }
            GameObject extraCardDeck = lvl.cardTable.extraCardDeck.gameObject;

            _CardSlide = StartCoroutine(PlayLevelUpFX(extraCardDeck));
        }
        float progress = 0f;
        scr_Avatar_Rasimov avatarScript = scr_GOList.Instance.GetCurrentAvatarScript() as scr_Avatar_Rasimov;
        // The guard covers a non-Rasimov avatar and a LevelUpSouls of zero before dividing.
        if (avatarScript && avatarScript.LevelUpSouls != 0)
        {
            progress = avatarScript.CurrentSouls/(float) avatarScript.LevelUpSouls;
        }
        soulsOverProgress.value = soulsProgress.value = progress;
    }

    private void Update()
    {
        ProcessVisual();
    }

    private void ProcessVisual()
    {
        _Active = scr_GOList.Instance.currentCharacter == CharacterEnum.Rasimov;
        soulsProgress.gameObject.SetActive(_Active);

        if (!_Active) return;

        scr_Avatar_Rasimov avatarScript = scr_GOList.Instance.GetCurrentAvatarScript() as scr_Avatar_Rasimov;

        float soulRatio = (avatarScript.CurrentSouls/(float) avatarScript.LevelUpSouls);

        // Only a changed ratio restarts the over-bar animation, and a running one is stopped first
        // so two coroutines never drive the bar at once.
        if (soulsProgress.value != soulRatio)
        {
            soulsProgress.value = soulRatio;
            if (_OverBarSlider != null) StopCoroutine(_OverBarSlider);
            _OverBarSlider = StartCoroutine(OverBarSlider());
        }

        soulsCountLabel.text = avatarScript.CurrentSouls + "/" + avatarScript.LevelUpSouls;

        if (avatarScript.CurrentSouls > _lastSoulCount)
        {
            if (_PlayFX != null) StopCoroutine(_PlayFX);
            _PlayFX = StartCoroutine(PlayFX());
        }
        else if (_lastSoulCount > avatarScript.CurrentSouls)
        {
            // A lower count than last frame is read as a level-up that spent the souls; the level
            // index is stored so the card table step can compare it later.
            _levelUpLevel = scr_GameManager.levelIndex;
            _levelUp = true;
            FullFX.SetActive(true);
        }
        _lastSoulCount = avatarScript.CurrentSouls;


        // Level-up work waits for the card table state and clears the flag afterwards, so it runs
        // once per level-up.
        if (_levelUp && scr_GameManager.Instance.currentGameState.currentLevelState == inGameState.CardTable)
        {
            scr_Level lvl = scr_GameManager.Instance.currentGameState as scr_Level;
            GameObject extraCardDeck = lvl.cardTable.extraCardDeck.gameObject;

            _CardSlide = StartCoroutine(PlayLevelUpFX(extraCardDeck));

            // The upgrade card is added only when the card table comes in a later level than the
            // one where the level-up was recorded.
            if (_levelUpLevel != scr_GameManager.levelIndex)
                lvl.cardTable.AddExtraCard(extraCardType.Upgrade);

            _levelUp = false;
        }
    }

    #region Coroutines

    private IEnumerator OverBarSlider()
    {
        float startValue = soulsOverProgress.value;
        float endValue = soulsProgress.value;

        // The delay applies only when the bar grows, so a loss moves the over bar at once.
        if (startValue < endValue) yield return new WaitForSeconds(delayStartBarSlide);

        float t = 0;
        // Example: a durationBarSlide of 0.5 gives a step of 2, so t goes from 0 to 1 in about
        // half a second of unscaled time.
        float step = 1/durationBarSlide;

        while (t < 1)
        {
            yield return null;
            t += Time.unscaledDeltaTime * step;

            soulsOverProgress.value = Mathf.Lerp(startValue, endValue, CurveType.SmoothLinear.Get(t));
        }
    }

    private IEnumerator PlayFX()
    {
        // Fades in at 5 per second, about 0.2 s, then out at 3 per second, about 0.33 s, using
        // scaled delta time.
        collectSoulsFX.alpha = 0;

        while (collectSoulsFX.alpha < 1)
        {
            collectSoulsFX.alpha += Time.deltaTime * 5;
            yield return new WaitForEndOfFrame();
        }
        while (collectSoulsFX.alpha > 0)
        {
            yield return new WaitForEndOfFrame();
            collectSoulsFX.alpha -= Time.deltaTime * 3;
        }
    }

    private IEnumerator PlayLevelUpFX(GameObject extraCardDeck)
    {
        scr_Level lvl = scr_GameManager.Instance.currentGameState as scr_Level;
        scr_CardTable cardTable = lvl.cardTable;

        // Setup runs only for a fresh slide; on resume, progress below 1 skips it and the stored
        // start, target, scale and step are reused.
        if (_SlideProgress >= 1)
        {
            cardTable.extraCardDeck.DeckShowChanged(false);

            // Waits the table delay and then until the card table reports its array built before
            // reading the deck position.
            yield return new WaitForSeconds(lvlUpTableDelay);

            while (!cardTable.arrayBuilt) yield return null;

            _StartPos = extraCardSprite.transform.position;
            // Start and target are turned into screen points through two different UI cameras; the
            // slide interpolates in screen space and maps back through the 2D camera.
            _StartScreenPos = scr_GOList.Instance.uiCamera2d.GetComponent<Camera>().WorldToScreenPoint(_StartPos);
            _TargetScreenPos = scr_GOList.Instance.uiCamera3d.GetComponent<Camera>().WorldToScreenPoint(extraCardDeck.transform.position);
            _StartScale = extraCardSprite.transform.localScale;

            extraCardTrail.SetActive(true);
            extraCardtween.enabled = false;
            extraCardSprite.transform.localRotation = Quaternion.identity;

            LoF_AudioUtilities.PlaySFX(scr_GOList.Instance.GetCurrentAvatarScript().audioParameters.special_Rasimov.levelUpCard);

            _Step = 1/extraCardSlideTime;
            _SlideProgress = 0;
        }

        Camera cam = scr_GOList.Instance.uiCamera2d.GetComponent<Camera>();

        while (_SlideProgress < 1)
        {
            extraCardSprite.transform.position = cam.ScreenToWorldPoint(Vector3.Lerp(_StartScreenPos, _TargetScreenPos, _SlideProgress));
            if (targetCardSize != Vector3.zero) extraCardSprite.transform.localScale = Vector3.Lerp(_StartScale, targetCardSize, _SlideProgress);
            // Example: an extraCardSlideTime of 1 and a debugTimeRatio of 1 finish the slide in
            // about one second of unscaled time.
            _SlideProgress += _Step * Time.unscaledDeltaTime * scr_DevManager.Instance.debugTimeRatio;
            yield return null;
        }

        cardTable.extraCardDeck.DeckShowChanged(true);

        FullFX.SetActive(false);
        // Position, scale, trail and tween are restored, so the next slide starts from the same
        // state.
        extraCardSprite.transform.position = _StartPos;
        extraCardSprite.transform.localScale = _StartScale;
        extraCardTrail.SetActive(false);
        extraCardtween.enabled = true;

        if (extraCardDeck)
        {
            _LvlUpFX = scr_Pooler.instance.InstantiateFXFromPool(levelUpFX, extraCardDeck.transform.position, Quaternion.identity, extraCardDeck.transform);
        }

        _CardSlide = null;
        yield break;
    }

    #endregion
}
