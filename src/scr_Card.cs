/*
 * Drives one room card on the level's card table. Init places the card in a triangular pyramid, or
 * in a carpet slot for IDs outside 0 to 999, and builds the textures for its front, back and
 * translucent faces from its room config. Unlock turns the card face up and marks the two cards
 * beneath it as translucency candidates. OnClick validates the tap and opens the room, spending a
 * key if needed, then plays feedback, and GotoRoom starts the room, camera and music. Entering
 * sets a flag so the next SetCardStatus greys the card and unlocks the cards below it. Effects go
 * through SetFxActive, which keeps one live instance per prefab in a dictionary.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using LoF;

/// <summary>
/// Most members read config without a null check, so Init must run first; SetCardStatus and
/// GlyphKeyShowDelay return early when config is null.
/// </summary>
public class scr_Card : MonoBehaviour
{
    /// <summary>
    /// Mirrors the last Highlight call, which also toggles the selection FX.
    /// </summary>
    public bool isPowerTargetable = false;
    /// <summary>
    /// When true, a tap is passed to the card-change power as a variant choice, and ResetCard
    /// leaves the depth untouched.
    /// </summary>
    public bool isVariant = false;
    /// <summary>
    /// A blocking card is destroyed instead of greyed after entry, and GotoRoom clears the table's
    /// blockingCard reference for it.
    /// </summary>
    public bool isBlockingExit = false;

    /// <summary>
    /// Copied from config.containBossRune in Init; when set, greying this card also queues card ID
    /// -1 for unlocking.
    /// </summary>
    public bool isBossRuneCard = false;

    // Texture types
    public List<Texture> backgroundTex;
    /// <summary>
    /// Texture pools searched by asset name through GetTexture; a name missing from its pool gives
    /// null.
    /// </summary>
    public List<Texture> mainTex;
    public List<Texture> otherTex;
    public Texture emptyTex;

    /// <summary>
    /// recto holds the front layers in material slots 0 to 4: background, main art, skull, lock,
    /// FX. translucentRecto gets the same front layers and is active only while IsTranlucent holds.
    /// verso is the back.
    /// </summary>
    public GameObject recto;
    public GameObject verso;
    public GameObject translucentRecto;

    /// <summary>
    /// Limits for the random tilt and offset that Init applies outside tutorials; the rotation uses
    /// the integer Random.Range, so its upper bound is never reached.
    /// </summary>
    public int maxRandomRotation;
    public float maxRandomDisplacement;

    public GameObject card;
    public scr_CardAnimator cardAnimator;

    /// <summary>
    /// Short-lived copy of fxCard spawned on entry; it destroys itself after 0.2 s, or
    /// SetCardStatus removes it sooner.
    /// </summary>
    private GameObject _FeedbackFX;
    public GameObject fxCard;
    public GameObject unlockFXPrefab;

    /// <summary>
    /// Active only while ActivateFxForCo runs.
    /// </summary>
    public GameObject backgroundFXRecto;
    public GameObject backgroundFXVerso;

    /// <summary>
    /// Overlay on a greyed card that can still be entered; it is hidden again on reset, on entry
    /// and when the depth cutter is applied.
    /// </summary>
    public GameObject notEmptyGrayPlane;

    // FX flags
    public float minLiftUp = 17f;
    /// <summary>
    /// Wait before the glyph key and trap markers reappear. The glyph key counts it in scaled time
    /// and the trap in unscaled time.
    /// </summary>
    public float fxDelay = 0.0f;

    public GameObject selectedFX;
    public GameObject glyphKeyFX;
    public GameObject trapCardConstantFX;
    public GameObject trapCardFX;
    public GameObject goodChangeFX;
    public GameObject badChangeFX;
    public GameObject runeRevealerFX;
    public GameObject goldenFX;
    public GameObject seeThroughFX;
    public GameObject lockedFX;
    public GameObject rewardUpFX;
    public GameObject rewardDownFX;
    public GameObject difficultyUpFX;
    public GameObject difficultyDownFX;
    public GameObject acceptModifierFX;
    public GameObject refuseModifierFX;

    /// <summary>
    /// With the defaults, a trap card shows trap FX for 0.8 s, then the bad change FX, and enters
    /// its room 1.6 s after the tap; other cards enter after delayGoToRoom.
    /// </summary>
    public float delayGoToRoom = 0.2f;
    public float delayTrapFX = 0.8f;
    public float delayTrapEntering = 1.6f;
    //FX
    private Dictionary<GameObject, GameObject> _FxList = new Dictionary<GameObject, GameObject>();

    // DEPTH CUTTER
    public Shader depthCutter;
    /// <summary>
    /// Original shader of recto material 1, cached in Awake so SetCardTex can undo the swap that
    /// SetDepthCutter makes.
    /// </summary>
    private Shader _SecondMatShader;

    // CardInformation (icon and score)
    public CardIcons_Parameters cardIcons_Params;

    /// <summary>
    /// Text comes from the localization key CardName_ plus a room name; the label stays hidden on
    /// glyph cards.
    /// </summary>
    public UILabel cardNameLabel;

    /// <summary>
    /// Tap feedback objects, each switched on for 0.3 s by EnableFx.
    /// </summary>
    public GameObject validFx;
    public GameObject invalidFx;

    // Private
    private scr_CardTable _CardTable;
    private scr_Level _Level;

    /// <summary>
    /// Room data for this card. This class writes back to it (faceDown, locked, colorType,
    /// enterable and the translucency flags), so those changes outlive a redraw.
    /// </summary>
    public scr_RoomConfig config { get; set; }

    /// <summary>
    /// Pyramid row from CalculateRow: 1 for ID 0, 2 for IDs 1 and 2, 3 for IDs 3 to 5. Init sets 0
    /// for cards it places in the carpet.
    /// </summary>
    public int row { get; set; }
    public Transform tr { get; set; }
    /// <summary>
    /// Set only by FlipUp and FlipDown, which SetCardTex calls. It gates icon display, trap
    /// clearing on reveal and the tutorial blocked message.
    /// </summary>
    public bool isFlippedUp;
    private bool _IsInitialised;
    /// <summary>
    /// Set by OnClick once entry is accepted. The next SetCardStatus then greys or destroys the
    /// card, and ResetCard clears it.
    /// </summary>
    private bool _IsReadyForBecomeGrey;
    /// <summary>
    /// Last hidden state applied by ProcessHidden. It starts false, so a config that starts
    /// unhidden causes no change there.
    /// </summary>
    private bool _IsHidden;
    public bool trapRevealed;
    public bool glyphKeyRevealed;
    public bool critical { get; set; }

    /// <summary>
    /// Number of icons placed by the last DisplayIcons pass; it is also the index of the next free
    /// icon slot.
    /// </summary>
    public int AmountOfDisplayedIcons { get; private set; }

    private float _SpriteDepth;
    /// <summary>
    /// Cards in a row are HORIZONTAL_DISTANCE apart and rows step VERTICAL_DISTANCE downward;
    /// SPRITE_DEPTH_START is the base local z used by CalculateDepth.
    /// </summary>
    private const float HORIZONTAL_DISTANCE = 130.0f;
    private const float VERTICAL_DISTANCE = 104.0f;
    private const float SPRITE_DEPTH_START = -30.0f;

    /// <summary>
    /// True while a lock-removal animation runs. OnClick then delays the entry feedback, or for
    /// glyph cards leaves entry to OpenGlyphCard.
    /// </summary>
    private bool _PlayingUnlockAnim;

    /// <summary>
    /// Puts the boss rune image on the back even when scr_GameManager.showBossCard is off.
    /// </summary>
    public bool overrideShowBossRune;

    public GameObject glyphLockPrefab;
    /// <summary>
    /// Lock overlay spawned from glyphLockPrefab in Init for locked glyph cards; OpenGlyphCard
    /// destroys it at the end of its animation.
    /// </summary>
    private scr_GlyphCard _GlyphCard;

    /// <summary>
    /// Takes the level and card table from the resource manager's current level, so a card must be
    /// created while that level is current.
    /// </summary>
    void Awake()
    {
        _Level = scr_ResourceManager.Instance.currentLevel;
        _CardTable = _Level.cardTable;
        tr = this.transform;
        // Recto must have a material in slot 1; its shader is kept so it can be restored after
        // SetDepthCutter.
        _SecondMatShader = recto.GetComponent<Renderer>().materials[1].shader;
    }

    /// <summary>
    /// SetCardStatus destroys every tracked FX, including the glyph key, so the coroutine started
    /// next puts the glyph key back after its delay.
    /// </summary>
    void OnEnable()
    {
        SetCardStatus();
        StartCoroutine(GlyphKeyShowDelay());
    }

    /// <summary>
    /// Keeps at most one live instance per prefab in _FxList. Enabling a prefab that is already
    /// live, or disabling one that is absent, does nothing, and a null prefab is ignored.
    /// </summary>
    private void SetFxActive(GameObject fxPrefab, bool enable)
    {
        if (!fxPrefab)
            return;
        GameObject fxToToggle;
        _FxList.TryGetValue(fxPrefab, out fxToToggle);
        if (enable && !fxToToggle)
        {
            // Spawned at the card's pose and parented with unit local scale, so it takes on the
            // card's own scale.
            fxToToggle = Instantiate(fxPrefab, tr.position, tr.rotation) as GameObject;
            fxToToggle.transform.parent = tr;
            fxToToggle.transform.localScale = Vector3.one;
            _FxList[fxPrefab] = fxToToggle;
        }
        else if (!enable && fxToToggle)
        {
            Destroy(fxToToggle);
            _FxList.Remove(fxPrefab);
        }
    }

    public void HideGlyphKey()
    {
        SetFxActive(glyphKeyFX, false);
    }

    public void ShowGlyphKey()
    {
        StartCoroutine(GlyphKeyShowDelay());
    }

    /// <summary>
    /// Hides the glyph key FX, waits fxDelay of scaled time, then waits until the card animator
    /// stops turning, and shows the FX again. Returns at once for an unrevealed key, a missing
    /// config or a visited room.
    /// </summary>
    IEnumerator GlyphKeyShowDelay()
    {
        if (!glyphKeyRevealed || config == null || config.visited)
            yield break;
        float timer = 0f;
        SetFxActive(glyphKeyFX, false);
        while (timer < this.fxDelay)
        {
            yield return null;
            timer += Time.deltaTime;
        }
        while (cardAnimator.turning)
            yield return null;
        SetFxActive(glyphKeyFX, true);
    }

    /// <summary>
    /// Same sequence for the trap marker, but it counts unscaled time, so the wait still runs while
    /// Time.timeScale is 0.
    /// </summary>
    IEnumerator TrapShowDelay()
    {
        if (!trapRevealed)
            yield break;
        float timer = 0f;
        SetFxActive(trapCardConstantFX, false);
        while (timer < this.fxDelay)
        {
            yield return null;
            timer += Time.unscaledDeltaTime;
        }
        while (cardAnimator.turning)
            yield return null;
        SetFxActive(trapCardConstantFX, true);
    }

    //Update card visual status
    public void SetCardStatus()
    {
        //Security in case card is not initialized
        if (config == null)
            return;

        // make sure to disable feedback fx for selected card
        if (_FeedbackFX)
        {
            // Removes any entry feedback that is still alive.
            Destroy(_FeedbackFX);
        }
        if (this.validFx.activeSelf)
            this.validFx.SetActive(false);
        if (this.invalidFx.activeSelf)
            this.invalidFx.SetActive(false);
        if (this.selectedFX.activeSelf)
            this.selectedFX.SetActive(false);

        // Every tracked FX is destroyed and the needed ones are rebuilt below. The glyph key FX is
        // not re-added here; GlyphKeyShowDelay or WaitForFinishTurning brings it back.
        foreach (var fxGameObject in _FxList.Values)
        {
            Destroy(fxGameObject);
        }
        _FxList.Clear();
        

        // If golden
        SetFxActive(goldenFX, config.isGold && !config.visited);
        // The gold glow and the trap marker appear only on rooms not yet visited.
        SetFxActive(trapCardConstantFX, trapRevealed && !config.visited);

        CheckTranslucence();

        ProcessHidden();

        // Icons are refreshed only while this component is active and enabled; DisplayIcons itself
        // skips unvisited rooms.
        if(isActiveAndEnabled)
        {
            DisplayIcons(true);
        }

        if (config.roomType == roomTypeEnum.Glyph && _GlyphCard != null)
        {
            // On the glyph lock overlay, this marker shows whether the avatar holds at least one
            // glyph key.
            _GlyphCard.glyphKeyPosessed.SetActive(scr_GOList.Instance.GetCurrentAvatarScript().glyphKey > 0);
        }

        // After an entry, refreshing the status finishes the card: a blocking card is removed, and
        // any other card turns grey, which also unlocks the cards below it.
        if (_IsReadyForBecomeGrey)
        {
            if (isBlockingExit)
                Destroy(this.gameObject);
            else
                BecomeGrey();
        }
    }

    void OnDisable()
    {
        // After entry, the gray overlay shows only if the room can still be entered.
        if (_IsReadyForBecomeGrey && notEmptyGrayPlane)
            notEmptyGrayPlane.SetActive(config.enterable);
    }

    /// <summary>
    /// Returns an entered card to its earlier look. It restores the colour saved in oldColorType,
    /// recomputes depth (not for variants), textures and name, and clears the room's contents data.
    /// The name here is always the plain room type, without SetCardName's Challenge and Boss cases.
    /// </summary>
    internal void ResetCard()
    {        
        _IsReadyForBecomeGrey = false;
        if (config.colorType == colorType.Grey)
        {
            config.colorType = config.oldColorType;
        }
        if (!isVariant)
        {
            SetSpriteDepth();
        }
        SetCardTex();
        notEmptyGrayPlane.SetActive(false);
        cardNameLabel.text = Localization.Get("CardName_" + config.roomType.ToString());
        config.ResetContainData();
    }

    /// <summary>
    /// Defaults to a 1 s delay before the change FX appears.
    /// </summary>
    public void StartChangedFX(bool good, float delay = 1.0f)
    {
        StartCoroutine(SetChangedFXCo(good, delay));
    }

    /// <summary>
    /// Shows the good or bad change FX after the delay and removes it 2 s later.
    /// </summary>
    IEnumerator SetChangedFXCo(bool good, float delay)
    {
        yield return new WaitForSeconds(delay);
        SetFxActive(good ? goodChangeFX : badChangeFX, true);
        yield return new WaitForSeconds(2f);
        SetFxActive(good ? goodChangeFX : badChangeFX, false);
    }

    public void StartModifierFX(bool accept)
    {
        SetFxActive(accept ? acceptModifierFX : refuseModifierFX, true);
    }

    /// <summary>
    /// Acts only on rooms holding a Chtulhu modifier. It shows difficultyUpFX with the background
    /// planes for 1 s, and the bad change FX from 1 s to 3 s.
    /// </summary>
    public void StartChtulhuFx()
    {
        if (!config.containModifier || config.modifierType != modifierTypeEnum.Chtulhu)
            return;
        this.ActiveFxFor(1.0f, this.difficultyUpFX);
        StartChangedFX(false);
        LoF_AudioUtilities.PlaySFX(LoF_AudioManager.Instance.uiSFX.cardTapTrap, false);
    }

    /// <summary>
    /// Binds config and lays out the card. IDs 0 to 999 go into the pyramid with a random tilt, or
    /// a fixed one in tutorials; other IDs go to a carpet slot and may be turned face up at once.
    /// Depth, textures, the glyph lock overlay, hidden state and status follow in that order, since
    /// depth and textures read faceDown and row.
    /// </summary>
    public void Init(scr_RoomConfig roomConfig)
    {
        config = roomConfig;

        this.isBossRuneCard = config.containBossRune;

        SetCardName();

        //we calculate its position thanks to its ID
        tr.localScale = new Vector3(80.0f, 80.0f, 80.0f);
        // Pyramid cards only. Negative IDs and IDs from 1000 take the carpet branch.
        if (config.roomID >= 0 && config.roomID <= 999)
        {
            // The row must be set before the position, because CalculatePosition reads it.
            row = CalculateRow();
            tr.localPosition = CalculatePosition();

            float randDeplx = 0;
            float randDeply = 0;
            float randRot = 0;

            if (scr_GameManager.Instance.inTutorial == InTutorialEnum.NotInTutorial)
            {
                randDeplx = UnityEngine.Random.Range(-maxRandomDisplacement, maxRandomDisplacement);
                // The vertical jitter has half the range of the horizontal jitter.
                randDeply = UnityEngine.Random.Range(-maxRandomDisplacement, maxRandomDisplacement) / 2;
                randRot = UnityEngine.Random.Range(-maxRandomRotation, maxRandomRotation);
            }
            else
            {
                // In tutorials the tilt depends only on the ID: ID % 6, plus ID/10 when that is
                // below 4 and minus it otherwise, negated when ID % 3 is 1. ID 7 gives 1 + 0.7 =
                // 1.7, negated to -1.7; ID 5 gives 5 - 0.5 = 4.5 degrees.
                randRot = roomConfig.roomID % 6;
                if (randRot < 4)
                {
                    randRot += roomConfig.roomID / 10.0f;
                }
                else
                {
                    randRot -= roomConfig.roomID / 10.0f;
                }
                if (roomConfig.roomID % 3 == 1)
                {
                    randRot *= -1;
                }
            }
            // Boss rune cards are never tilted. Outside tutorials, about one card in five
            // (Random.Range(0, 5) == 0) is also set straight.
            if (config.containBossRune || (scr_GameManager.Instance.inTutorial == InTutorialEnum.NotInTutorial && UnityEngine.Random.Range(0, 5) == 0))
                randRot = 0;

            tr.localPosition += new Vector3(randDeplx, randDeply, 0);
            // Every card is turned 180 degrees on Y; only Z carries the tilt.
            tr.localRotation = Quaternion.Euler(0, 180, randRot);
        }
        else
        {
            row = 0;
            tr.localPosition = CalculateSpecialPosition();
            tr.localRotation = Quaternion.Euler(0, 180, 0);
            // Carpet cards flagged toFaceUp are unlocked at once with forced set, which also
            // speeds up their turn animation.
            if (config.toFaceUp)
            {
                Unlock(true);
            }
        }
        
        SetSpriteDepth();


        SetCardTex();

        // isGlyph
        if (config.roomType == roomTypeEnum.Glyph && config.locked)
        {
            // Locked glyph cards get a separate lock overlay, frozen at animator speed 0 with its
            // key hidden until OpenGlyphCard plays it. The card itself is force-unlocked so its
            // face shows.
            GameObject glyphCardObj = Instantiate(glyphLockPrefab, tr.position, tr.rotation) as GameObject;
            glyphCardObj.transform.parent = tr;
            glyphCardObj.transform.localScale = Vector3.one;
            _GlyphCard = glyphCardObj.GetComponent<scr_GlyphCard>();
            _GlyphCard.glyphAnimator.speed = 0;
            _GlyphCard.glyphKey.SetActive(false);
            Unlock(true);
        }

        ProcessHidden();
        SetCardStatus();
    }

    /// <summary>
    /// Glyph cards show no name. For combat rooms the key becomes Challenge (for two fixed enemy
    /// configs in the cards tutorial, or any room containing a challenge) or Boss when the room had
    /// a boss, and Challenge takes priority over Boss.
    /// </summary>
    private void SetCardName()
    {
        if (config.roomType == roomTypeEnum.Glyph)
        {
            cardNameLabel.gameObject.SetActive(false);
            return;
        }

        string roomType = config.roomType.ToString();
        if (config.roomType == roomTypeEnum.Combat)
        {
            if (scr_GameManager.Instance.inTutorial == InTutorialEnum.CardsTutorial)
            {
                if (config.nmeConfig == "config_1001_T_100" || config.nmeConfig == "config_1004_A_100")
                {
                    roomType = "Challenge";
                    cardNameLabel.text = Localization.Get("CardName_" + roomType);
                    return;
                }
            }
            if (config.containChallenge)
            {
                roomType = "Challenge";
            }
            else if (config.HadBoss)
            {
                roomType = "Boss";
            }
        }
        cardNameLabel.text = Localization.Get("CardName_" + roomType);
    }

    /// <summary>
    /// Uses the row stored by Init. The pyramid position and depth are recomputed, which drops the
    /// random offset and any lift but keeps the tilt.
    /// </summary>
    public void ResetPos()
    {
        selectedFX.SetActive(false);
        tr.localPosition = CalculatePosition();
        SetSpriteDepth();
    }

    /// <summary>
    /// Acts only when config.hidden differs from the last applied state.
    /// </summary>
    public void ProcessHidden()
    {
        if (_IsHidden != config.hidden)// hidden status changed
        {
            _IsHidden = config.hidden;
            // A hidden card loses both its visual child and its collider, so it cannot be tapped.
            card.SetActive(!_IsHidden);
            GetComponent<Collider>().enabled = !_IsHidden;
            // A card that becomes visible while face up plays its turn animation again.
            if (!_IsHidden && !config.faceDown)
            {
                PlayTurn();
            }
        }
    }

    public void PlayTurn()
    {
        cardAnimator.StartTurning();
        StartCoroutine(WaitForFinishTurning());
    }
    /// <summary>
    /// Runs after each turn. It waits for the animator's turned flag, shows the name label (not on
    /// glyph cards) and a revealed glyph key, greys a visited room, and lowers the table's
    /// cardsYetUnlocked by one.
    /// </summary>
    IEnumerator WaitForFinishTurning()
    {
        while (!cardAnimator.turned)
        {
            yield return null;
        }
        if (config.roomType != roomTypeEnum.Glyph)
        {
            cardNameLabel.gameObject.SetActive(true);
        }

        if (glyphKeyRevealed)
        {
            SetFxActive(glyphKeyFX, true);
        }

        if (config.visited)
        {
            SetCardStatus();
            BecomeGrey();
        }

        _CardTable.cardsYetUnlocked--;
    }

    /// <summary>
    /// Deal animation. The card's current pose is the destination. It starts at startPos shifted
    /// sideways by -20 to 19 local units (none in tutorials) at its own z, tilted 30 to 49 degrees
    /// (40 in tutorials), and travels at cardSpeed units per second.
    /// </summary>
    public IEnumerator ThrowCard(Vector3 startPos, float cardSpeed)
    {
        LoF_AudioUtilities.PlaySFX(LoF_AudioManager.Instance.uiSFX.cardDistribution, false);

        // save final position and rotation
        bool inTutorial = scr_GameManager.Instance.inTutorial != InTutorialEnum.NotInTutorial;
        float oldZ = tr.localPosition.z;
        Vector3 finalPos = tr.position;
        Quaternion finalRot = tr.rotation;
        tr.position = startPos;
        //start pos derive from start rot, based on bullet trajectory
        Vector3 tempPos = tr.localPosition;
        tempPos.x += inTutorial ? 0 : UnityEngine.Random.Range(-20, 20);
        tempPos.z = oldZ;
        tr.localPosition = tempPos;
        startPos = tr.position;
        tr.localRotation = Quaternion.Euler(0, 180, inTutorial ? 40f : UnityEngine.Random.Range(30, 50));
        Quaternion startRot = tr.rotation;

        // The duration is distance over speed; 260 units at 520 units per second gives a 0.5 s
        // throw.
        float throwTime = (finalPos - startPos).magnitude / cardSpeed;
        float endTime = Time.time + throwTime;
        while (Time.time < endTime)
        {
            // The factor falls from 1 at the start to 0 at endTime, so each lerp moves from the
            // start pose toward the final pose.
            tr.position = Vector3.Lerp(finalPos, startPos, (endTime - Time.time) / throwTime);
            tr.rotation = Quaternion.Lerp(finalRot, startRot, (endTime - Time.time) / throwTime);
            yield return null;
        }
        // Snaps to the saved pose, since the last frame can stop short of it.
        tr.position = finalPos;
        tr.rotation = finalRot;
    }

    public void ResetCardTextures()
    {
        //Called when stepping towards a new event
        SetCardTex();
    }

    /// <summary>
    /// Rebuilds every face. It restores recto material 1's shader, sets the front layers on recto
    /// and translucent recto, sets the back, and then sets the flipped flag from config.faceDown.
    /// </summary>
    void SetCardTex()
    {
        recto.GetComponent<Renderer>().materials[1].shader = _SecondMatShader;

        SetFrontTex(recto.GetComponent<Renderer>());
        SetFrontTex(translucentRecto.GetComponent<Renderer>());
        SetBackTex(verso.GetComponent<Renderer>());
        if (config.faceDown)
            FlipDown();
        else
            FlipUp();
    }

    void UpdateFrontTex()
    {
        SetFrontTex(recto.GetComponent<Renderer>());
        SetFrontTex(translucentRecto.GetComponent<Renderer>());
    }

    /// <summary>
    /// Slot 0 always gets the background. A room that cannot be entered gets emptyTex in every
    /// other slot. Otherwise slots 1 to 4 get main art, combat skull, lock and FX, so the renderer
    /// needs at least five materials.
    /// </summary>
    void SetFrontTex(Renderer rend)
    {
        rend.materials[0].mainTexture = GetBackgroundTex();
        if (!config.enterable)
        {
            for (int i = 1; i < rend.materials.Length; i++)
            {
                rend.materials[i].mainTexture = emptyTex;
            }
            return;
        }
        rend.materials[1].mainTexture = GetMainTex();
        rend.materials[2].mainTexture = GetSkullTexture();
        rend.materials[3].mainTexture = GetLockTexture(false);
        rend.materials[4].mainTexture = GetFXTexture();
    }

    /// <summary>
    /// The back uses oldColorType, not colorType, so greying a card leaves its back unchanged. Gold
    /// rooms use the gold back.
    /// </summary>
    void SetBackTex(Renderer rend)
    {
        
        if (config.isGold)
        {
            rend.materials[0].mainTexture = GetTexture("Verso_gold_" + config.oldColorType, backgroundTex);
        }
        else
        {
            rend.materials[0].mainTexture = GetTexture("Verso_" + config.oldColorType, backgroundTex);
        }

        // The boss rune appears on the back only for rune rooms, and only when the game flag, this
        // card's override or the cards tutorial allows it. The image follows falseLevelIndex, or
        // the tutorial variant. Otherwise slot 1 gets GetLockTexture(true), which is always
        // emptyTex.
        if (config.containBossRune &&
            (scr_GameManager.showBossCard || overrideShowBossRune || scr_GameManager.Instance.inTutorial == InTutorialEnum.CardsTutorial))
        {
            rend.materials[1].mainTexture = GetTexture("Verso_BossRune_" 
                                                       + ((scr_GameManager.Instance.inTutorial == InTutorialEnum.CardsTutorial) ? "Tuto" : scr_GameManager.falseLevelIndex.ToString()), 
                                                       otherTex);
        }
        else
        {
            rend.materials[1].mainTexture = GetLockTexture(true);
        }
    }

    /// <summary>
    /// Linear search by name that returns the first match, or null when nothing matches.
    /// </summary>
    Texture GetTexture(string frontTex, List<Texture> list)
    {
        for (int i = 0, length = list.Count; i < length; i++)
        {

            if (list[i].name == frontTex)
            {
                return list[i];
            }
        }
        return null;
    }

    /// <summary>
    /// Gold rooms share one gold background; others use their current colour, so a greyed card
    /// switches to its grey background.
    /// </summary>
    Texture GetBackgroundTex()
    {
        if (config.isGold)
        {
            return GetTexture("Background_Gold_cards", backgroundTex);
        }
        else
        {
            return GetTexture("Background_" + config.colorType, backgroundTex);
        }
    }

    /// <summary>
    /// Boss rooms come first. Outside tutorials the art index is overrideLevelIndex when positive,
    /// otherwise falseLevelIndex, so an override of 3 selects Main_BossRune_3. The cards tutorial
    /// always uses index 1. In other tutorial modes, boss rooms fall through to the room type.
    /// </summary>
    Texture GetMainTex()
    {
        if (config.HadBoss && scr_GameManager.Instance.inTutorial == InTutorialEnum.NotInTutorial)
        {
            int levelIndex = config.overrideLevelIndex > 0 ? config.overrideLevelIndex : scr_GameManager.falseLevelIndex;
            return GetTexture("Main_BossRune_" + levelIndex, mainTex);
        }
        if (config.HadBoss && scr_GameManager.Instance.inTutorial == InTutorialEnum.CardsTutorial)
        {
            return GetTexture("Main_BossRune_1", mainTex);
        }

        switch (config.roomType)
        {
            case roomTypeEnum.Combat:
                // In the cards tutorial, two fixed enemy configs show challenge art, and rooms 1
                // and 2 show nothing once they cannot be entered.
                if (scr_GameManager.Instance.inTutorial == InTutorialEnum.CardsTutorial)
                {
                    if (config.nmeConfig == "config_1001_T_100" || config.nmeConfig == "config_1004_A_100")
                    {
                        return GetTexture("Main_Challenge_Standard", mainTex);
                    }
                    if (config.roomID == 1 && !config.enterable)
                        return emptyTex;
                    if (config.roomID == 2 && !config.enterable)
                        return emptyTex;
                }
                // Challenge art follows wasChallenge. Otherwise the chest size reflects the
                // reward, and Double shares the big chest art.
                if (config.wasChallenge)
                {
                    return GetTexture("Main_Challenge_Standard", mainTex);
                }
                else if (config.reward == rewardType.Big || config.reward == rewardType.Double)
                {
                    return GetTexture("Main_BigChest", mainTex);
                }
                else if (config.reward == rewardType.Medium)
                {
                    return GetTexture("Main_MediumChest", mainTex);
                }
                else if (config.reward == rewardType.Small)
                {
                    return GetTexture("Main_SmallChest", mainTex);
                }
                return GetTexture("Main_NoChest", mainTex);
            case roomTypeEnum.Glyph:
                switch (config.special)
                {
                    case specialRoom.Glyph_Upgrade:
                        return GetTexture("Main_Glyph_Upgrade", mainTex);
                    case specialRoom.Glyph_Health:
                        return GetTexture("Main_Glyph_Health", mainTex);
                    default:
                        return GetTexture("Main_Glyph", mainTex);
                }
            case roomTypeEnum.Sacrificial:
                return GetTexture("Main_Sacrificial", mainTex);
            case roomTypeEnum.Mystery:
                return GetTexture("Main_Mystery", mainTex);
            case roomTypeEnum.UNUSED:
                return GetTexture("Main_Secret", mainTex);
            case roomTypeEnum.Shop:
                return GetTexture("Main_Shop", mainTex);
            case roomTypeEnum.Upgrade:
                switch (config.upgrade)
                {
                    case upgradeType.Attack:
                        return GetTexture("Main_UpgradeAttack", mainTex);
                    case upgradeType.Mobility:
                        return GetTexture("Main_UpgradeMobility", mainTex);
                    case upgradeType.Passive:
                        return GetTexture("Main_UpgradePassive", mainTex);
                    case upgradeType.PassiveAttack:
                        return GetTexture("Main_UpgradePassiveAttack", mainTex);
                    case upgradeType.PassiveMobility:
                        return GetTexture("Main_UpgradePassiveMobility", mainTex);
                    case upgradeType.MobilityAttack:
                        return GetTexture("Main_UpgradeMobilityAttack", mainTex);
                    default:
                        return GetTexture("Main_UpgradeAll", mainTex);
                }
            case roomTypeEnum.Ressource:
                return GetTexture("Main_Ressource", mainTex);
            case roomTypeEnum.Skip:
                return GetTexture("Main_Skip_card", mainTex);
            // Room types not listed return null, which leaves the main layer without a texture.
            default:
                return null;
        }
    }

    /// <summary>
    /// The difficulty skull appears only on plain combat rooms. Challenge and non-combat rooms get
    /// emptyTex, boss rooms get the boss skull, and Easy, Medium and Hard each get their own skull.
    /// </summary>
    Texture GetSkullTexture()
    {
        if (scr_GameManager.Instance.inTutorial == InTutorialEnum.CardsTutorial)
        {
            if (config.nmeConfig == "config_1001_T_100" || config.nmeConfig == "config_1004_A_100")
            {
                return emptyTex;
            }
        }
        if (config.roomType != roomTypeEnum.Combat | config.wasChallenge)
        {
            return emptyTex;
        }
        if(config.HadBoss)
        {
            return GetTexture("Other_SkullBoss", otherTex);
        }
        switch (config.combat)
        {
            
            case combatType.Easy:
                return GetTexture("Other_SkullEasy", otherTex);
            
            case combatType.Medium:
                return GetTexture("Other_SkullMedium", otherTex);
            case combatType.Hard:
                return GetTexture("Other_SkullHard", otherTex);
            default:
                return emptyTex;
        }
    }

    /// <summary>
    /// The FX layer is always blank.
    /// </summary>
    Texture GetFXTexture()
    {        
        return emptyTex;
    }

    /// <summary>
    /// Lock art appears only on the front of a locked card that is not a glyph card; glyph cards
    /// show their lock through the _GlyphCard overlay.
    /// </summary>
    Texture GetLockTexture(bool isVerso)
    {
        if (!config.locked || isVerso || config.roomType == roomTypeEnum.Glyph)
        {
            return emptyTex;
        }
        else
        {
            return GetTexture("Other_Lock", otherTex);
        }
    }
    
    /// <summary>
    /// Centres each row under the top card. rowModifier = row*(row-1)/2 is the first ID of the row,
    /// and rowOffset adds half the row's width. In row 2 the offset is 1 + 0.5 = 1.5, so ID 1 sits
    /// at x = -0.5*130 = -65 and ID 2 at x = 65, both at y = -208.
    /// </summary>
    private Vector3 CalculatePosition()
    {
        if (config.roomID >= 1000 || config.roomID < 0)
            return CalculateSpecialPosition();
        Vector3 newPos = new Vector3();
        //For Y
        //we must order the cards independently from their type
        
        float rowModifier = ((float)row) * ((float)(row - 1)) * 0.5f;
        float rowOffset = rowModifier + (row - 1) * 0.5f;

        //For X
        newPos.x = ((float)config.roomID - rowOffset) * HORIZONTAL_DISTANCE;

        newPos.y = row * VERTICAL_DISTANCE * -1f;
        newPos.z = 0.0f;
        return newPos;
    }

    /// <summary>
    /// Maps ID - 1000 - currentLowestCardId to a slot in cardPos; ID 1003 with a lowest ID of 2
    /// uses slot 1. It returns the zero vector when the carpet is off or the slot falls outside 0
    /// to cardPerScreen - 1. It sets the card's world position as a side effect and returns the
    /// resulting local position.
    /// </summary>
    private Vector3 CalculateSpecialPosition()
    {
        int realId = config.roomID - 1000;
        realId -= _CardTable.cardCarpet.currentLowestCardId;
        if (!_CardTable.cardCarpet.carpetActive)
            return Vector3.zero;
        if (realId < 0)
            return Vector3.zero;
        if (realId >= _CardTable.cardCarpet.cardPerScreen)
            return Vector3.zero;
        tr.position = _CardTable.cardCarpet.cardPos[realId].position;
        return tr.localPosition;
    }

    /// <summary>
    /// Changes only the z of the local position.
    /// </summary>
    void SetSpriteDepth()
    {
        _SpriteDepth = CalculateDepth();
        Vector3 newPos = tr.localPosition;
        newPos.z = _SpriteDepth;
        tr.localPosition = newPos;
    }

    /// <summary>
    /// Face-up coloured cards step -2.5 per row and get +1.5. Face-down or grey cards step +2.5,
    /// with the bonus only when face up. In row 3 a face-up card gets -30 - 5 + 1.5 = -33.5, a
    /// face-down one -30 + 5 = -25, and a grey face-up one -30 + 5 + 1.5 = -23.5.
    /// </summary>
    float CalculateDepth()
    {
        float depthFactor = -2.5f;

        if (config.faceDown || config.colorType == colorType.Grey)
            depthFactor *= -1;

        return SPRITE_DEPTH_START + (depthFactor * (row - 1)) + ((!config.faceDown) ? 1.5f : 0);
    }

    /// <summary>
    /// Only records the state; the visible turn comes from cardAnimator through PlayTurn.
    /// </summary>
    void FlipDown() 
    {
        if (!isFlippedUp)
            return;

        isFlippedUp = false;

        
    }

    void FlipUp()
    {
        if (isFlippedUp)
            return;

        isFlippedUp = true;

        
    }

    /// <summary>
    /// Finds the smallest r with roomID &lt; r(r+1)/2, so row r holds r cards. For ID 4: 4 &lt; 1
    /// fails, 4 &lt; 3 fails, 4 &lt; 6 holds, so the row is 3. IDs from 1000 give 0 and negative
    /// IDs give -1.
    /// </summary>
    private int CalculateRow()
    {
        if (config.roomID >= 1000)
            return 0;
        if (config.roomID < 0)
        {
            return -1;
        }
        int rowResult = 1;
        while (true)
        {
            if (config.roomID < (rowResult * (rowResult + 1) / 2))
                return rowResult;
            rowResult++;
        }
    }

    /// <summary>
    /// In the cards tutorial, room 9 stays blocked until tutorial room 6 is complete. The
    /// explanation text appears only when the card is face up.
    /// </summary>
    bool CheckTutoBlocked()
    {
        if (scr_GameManager.Instance.inTutorial == InTutorialEnum.CardsTutorial)
        {
            if (this.config.roomID == 9)
            {
                // ultimate card
                if (scr_TutorialManager.Instance.getTutoRoomCompleted[6] == false)
                {
                    if (this.isFlippedUp)
                        scr_FloatingTextManager.instance.DisplayStaticText(Localization.Get("Tuto_Cards_LastRoomInaccessible_Description"));
                    return true;

                }
            }
        }
        return false;
    }

    //Called when card is clicked
    public void OnClick()
    {
        // Set debug asigns for gold and trap cards //
        if ((config.isGold && scr_GoldCardManager.Instance.debugAssigns) ||
            (config.isTrap && scr_TrapCardManager.Instance.debugAssigns))
        {
            // Debug output runs only when the gold or trap manager's debugAssigns flag is on for a
            // matching card.
            Debug.Log(config.isGold ? "GOLD CARD!" : "TRAP CARD!");
            Debug.Log("Room type:" + config.roomType);
            Debug.Log("combat type:" + config.combat);
            Debug.Log("reward type:" + config.reward);
            Debug.Log("special type:" + config.special);
            Debug.Log("contain challenge:" + config.containChallenge);
        }

        // This runs before the pause check, so the tutorial message can appear even while paused.
        bool tutoBlocked = this.CheckTutoBlocked();

        #region Validation
        // Taps are ignored while time is frozen.
        if (Time.timeScale == 0.0f)//PAUSE
        {
            return;
        }

        // Variant cards are choices for the card-change power in use, so powerOnUse must be a
        // scr_CardChange at that point.
        if (isVariant)
        {
            ((scr_CardChange)_CardTable.powerOnUse).VariantSelected(this.config);
            return;
        }

        // A pending power-up that targets this card takes the tap.
        if (_CardTable.CheckActivatingPowerup(this))
        {
            return;
        }

        // Open comes last in the || chain, so a key is spent and the game saved only after every
        // other check passes. A failing card plays the empty tap and the invalid FX unless it is
        // hidden, and counts a false tap in the tutorial.
        if (tutoBlocked || !_CardTable.CardEnterable() ||
            config.faceDown || !scr_PanelManager.Instance.LockButtons() ||
            !Open())
        {

            if (!config.hidden)
            {
                LoF_AudioUtilities.PlaySFX(LoF_AudioManager.Instance.uiSFX.cardTapEmpty, false);
                EnableFx(invalidFx);

                if (scr_GameManager.Instance.inTutorial == InTutorialEnum.CardsTutorial &&
                    scr_TutorialManager.Instance.CanCountFalseClick() == true)
                {
                    scr_TutorialManager.Instance.AddFalseClick();
                }
            }
            return;
        }
        #endregion

        //Prevent double click
        if ((config.roomType != roomTypeEnum.Mystery || config.special != specialRoom.Upgrade) &&
            (config.roomType != roomTypeEnum.Upgrade) &&
            !(config.roomType == roomTypeEnum.Glyph && config.special == specialRoom.Glyph_Upgrade) &&
            config.roomType != roomTypeEnum.Skip)
        {
            // The translation lock is set for every room except upgrade-type rooms (Upgrade,
            // Mystery with the Upgrade special, Glyph_Upgrade) and Skip cards, which GotoRoom
            // handles without StartTranslation.
            scr_PanelManager.Instance.onCardTranslation = true;
        }

        if (scr_GameManager.Instance.inTutorial == InTutorialEnum.CardsTutorial)
        {
            scr_PanelManager.Instance.GetOrAddPanel("Tuto").GetComponent<scr_PanelTutorial>().DeleteKeyFX();
        }

        // The gold glow and gray overlay go as soon as entry is accepted.
        SetFxActive(goldenFX, false);
        notEmptyGrayPlane.SetActive(false);

        //We play validation FX
        EnableFx(validFx);


        //Disable Help button
        scr_PanelCard panelCard = scr_PanelManager.Instance.GetPanelCard();
        if (panelCard) panelCard.DisableHelpButton();

        // Glyph, challenge and modifier rooms skip the open sound; challenge and modifier rooms
        // get a popup from CreateCardfeedback.
        if (config.roomType != roomTypeEnum.Glyph && !(config.containChallenge || config.containModifier))
        {
            LoF_AudioUtilities.PlaySFX(LoF_AudioManager.Instance.uiSFX.cardOpen, false);
        }

        // The tap sound is chosen in this order: grey re-entry, boss rune, glyph unlock, then the
        // combat tap.
        if (config.colorType == colorType.Grey)
        {
            LoF_AudioUtilities.PlaySFX(LoF_AudioManager.Instance.uiSFX.cardTapEmpty, false);
        }
        else
        {
            if (config.containBossRune)
            {
                LoF_AudioUtilities.PlaySFX(LoF_AudioManager.Instance.uiSFX.cardtapBoss, false);
            }
            else
            {
                if (config.roomType == roomTypeEnum.Glyph)
                {
                    LoF_AudioUtilities.PlaySFX(LoF_AudioManager.Instance.uiSFX.cardTapGlyphcardUnlock, false);
                }
                else
                {
                    LoF_AudioUtilities.PlaySFX(LoF_AudioManager.Instance.uiSFX.cardTapCombat, false);
                }
            }
        }

        // First entries count as TotalCard plus a key for the room type, and combat keys add the
        // difficulty, as in CardEntered_CombatHard. Grey cards count as ReEnterCard.
        if (config.colorType != colorType.Grey)
        {
            scr_StatsManager.Instance.AddStat("TotalCard", 1);
            scr_StatsManager.Instance.AddStat("CardEntered_" + config.roomType +
                                              (config.roomType == roomTypeEnum.Combat ? config.combat.ToString() : String.Empty),
                                              1);
            if (config.containChallenge)
                scr_StatsManager.Instance.AddStat("CardEntered_Challenge", 1);
        }
        else
        {
            scr_StatsManager.Instance.AddStat("ReEnterCard", 1);
        }

        if (scr_GameManager.Instance.inTutorial == InTutorialEnum.CardsTutorial)
        {
            scr_TutorialManager.Instance.DeleteCurrentStepPanel();
            scr_TutorialManager.Instance.HideFailsafePanels();
            scr_PanelManager.Instance.GetOrAddPanel("Tuto").GetComponent<scr_PanelTutorial>().DeleteKeyFX();
            // Tutorial rooms 0, 7 and 11 trigger their own tutorial steps.
            switch(config.roomID)
            {
                case 0:
                    scr_TutorialManager.Instance.PopCardsTutorial_FirstRoomPanel();
                    break;

                case 7:
                    scr_TutorialManager.Instance.SpawnLastHitManager();
                    break;

                case 11:
                    scr_TutorialManager.Instance.SetCheckKey(true);
                    scr_TutorialManager.Instance.m_WentInShop = true;
                    break;

                default:
                    break;
            }
        }

        // From here on, the next SetCardStatus will grey or destroy this card.
        _IsReadyForBecomeGrey = true;

        // Cleared again if the skip confirmation is cancelled.
        _CardTable.enteringCard = true;

        // While a lock animation plays, the feedback waits 1.5 s. Glyph cards get no feedback
        // here, because OpenGlyphCard calls GotoRoom itself when its animation ends.
        if (_PlayingUnlockAnim)
        {
            if (config.roomType != roomTypeEnum.Glyph)
            {
                //GLYPH TIMING TOO COMPLICATED, WHERE IS WHERE IN THE SWITCH CASE...
                Invoke("CreateCardfeedback", 1.5f);
            }
            _PlayingUnlockAnim = false;
        }
        else
        {
            CreateCardfeedback();
        }

        if (scr_GameManager.Instance.inTutorial == InTutorialEnum.CardsTutorial)
        {
            scr_TutorialManager.Instance.CardTutorial_OnStepStart(this.config.m_Step);
        }
    }

    /// <summary>
    /// Swipes page the carpet only while it is active.
    /// </summary>
    private void OnSwipeLeft()
    {
        if (_CardTable.cardCarpet.carpetActive)
            _CardTable.cardCarpet.ClickLeft();
    }

    private void OnSwipeRight()
    {
        if (_CardTable.cardCarpet.carpetActive)
            _CardTable.cardCarpet.ClickRight();
    }

    protected void CreateCardfeedback()
    {
        // Hides the carpet panel before entry, when the carpet is active.
        if (_CardTable.cardCarpet.carpetActive)
            _CardTable.cardCarpet.HidePanelExternal();

        if (fxCard)
        {
            _FeedbackFX = Instantiate(fxCard) as GameObject;
            _FeedbackFX.transform.parent = transform;
            // The feedback copy sits slightly offset in z, flipped and stretched, and is removed
            // after 0.2 s.
            _FeedbackFX.transform.localPosition = new Vector3(0, 0, 0.05f); ;
            _FeedbackFX.transform.localScale = new Vector3(1.3f, 2f, 2f);
            _FeedbackFX.transform.localEulerAngles = new Vector3(0, 180, 180);
            Destroy(_FeedbackFX, 0.2f);
        }

        // Traps run their own sequence, which ends in GotoRoom. Other cards drop the glyph key FX,
        // lift, open the challenge popup at 0.1 s when needed, and enter after delayGoToRoom.
        if (config.isTrap)
        {
            StartCoroutine(TrapFeedback());
        }
        else
        {
            this.SetFxActive(this.glyphKeyFX, false);
            StartCoroutine(CardLiftUp(0.15f));

            if (this.config.containChallenge || this.config.containModifier)
            {
                Invoke("ShowChallengePanel", 0.1f);
            }

            Invoke("GotoRoom", delayGoToRoom);
        }
    }

    IEnumerator TrapFeedback()
    {
        SetFxActive(trapCardConstantFX, false);
        // The constant trap marker gives way to the one-off trap FX.
        SetFxActive(trapCardFX, true);

        // play trap fx
        LoF_AudioUtilities.PlaySFX(LoF_AudioManager.Instance.uiSFX.cardTapTrap, false);

        StartCoroutine(CardLiftUp(0.15f));
        yield return new WaitForSeconds(delayTrapFX);
        SetFxActive(trapCardFX, false);
        SetFxActive(badChangeFX, true);
        LoF_AudioUtilities.PlaySFX(LoF_AudioManager.Instance.uiSFX.cardPowerDecrease, false);

        // Waits the remainder, so GotoRoom runs delayTrapEntering after the start; with the
        // defaults that is 1.6 - 0.8 = 0.8 s more.
        yield return new WaitForSeconds(delayTrapEntering - delayTrapFX);
        GotoRoom();
    }

    public void ShowChallengePanel()
    {
        // A visited room opens no popup.
        if (this.config.visited)
            return;
        UIPanel secretPanel = scr_PanelManager.Instance.GetOrAddPanel("SecretRoom");
        scr_SecretRoom_PopUp popUp = secretPanel.GetComponent<scr_SecretRoom_PopUp>();
        popUp.targetForTween.position = ConvertCardPositionToPanelChallengePosition();
        popUp.ShowOpening(this.config);
    }

    /// <summary>
    /// Maps the card from the 3D UI camera to screen space, then back to world space through the 2D
    /// UI camera, so the popup opens over the card.
    /// </summary>
    Vector3 ConvertCardPositionToPanelChallengePosition()
    {
        Vector3 cardPos = scr_GOList.Instance.uiCamera3d.GetComponent<Camera>().WorldToScreenPoint(this.transform.position);
        return scr_GOList.Instance.uiCamera2d.GetComponent<Camera>().ScreenToWorldPoint(cardPos);
    }

    /// <summary>
    /// Highlighting lifts the card quickly and shows the selection FX; removing the highlight
    /// resets the depth.
    /// </summary>
    public void Highlight(bool activate)
    {
        isPowerTargetable = activate;
        if (activate)
        {
            StartCoroutine(CardLiftUp(0.1f));
            selectedFX.SetActive(true);
        }
        else
        {
            SetSpriteDepth();
            selectedFX.SetActive(false);
        }
    }
    /// <summary>
    /// Moves the card toward negative z far enough to clear the deepest neighbour in its rows, and
    /// at least minLiftUp, over the given time. For a face-up card in row 3, |-5 - 7.5| + 3 = 15.5,
    /// raised to 17; in row 5, |-10 - 12.5| + 3 = 25.5. A time of 0 jumps at once. The loop updates
    /// after each frame is drawn and holds t at 1.
    /// </summary>
    private IEnumerator CardLiftUp(float time)
    {
        float depthFactor = -2.5f;
        float posThisCard = (config.faceDown || config.colorType == colorType.Grey) ?
            -depthFactor * (row - 1) : depthFactor * (row - 1);
        float posWorstCase = (config.faceDown || config.colorType == colorType.Grey) ?
            depthFactor * row : -depthFactor * row;
        float dist = Mathf.Max(Mathf.Abs(posThisCard - posWorstCase) + 3f, minLiftUp);
        float startTime = Time.time;
        float startZ = tr.localPosition.z;
        float endZ = startZ - dist;
        if (time == 0)
        {
            Vector3 localPos = tr.localPosition;
            localPos.z = endZ;
            tr.localPosition = localPos;
            yield break;
        }
        float reverseTimeRatio = 1.0f / time;
        float t;
        do
        {
            yield return new WaitForEndOfFrame();
            t = (Time.time - startTime) * reverseTimeRatio;
            if (t > 1.0f)
            {
                t = 1.0f;
            }
            float newZ = Mathf.Lerp(startZ, endZ, t);
            Vector3 localPos = tr.localPosition;
            localPos.z = newZ;
            tr.localPosition = localPos;
        }
        while (t < 1.0f);
    }

    public bool CanDropDown { get; set; }

    /// <summary>
    /// Resets the depth, then jumps up by max(4*row + 1, minLiftUp); row 5 gives 21. When
    /// CanDropDown is set it eases back down to the reset depth over the given time; otherwise the
    /// card stays raised.
    /// </summary>
    public IEnumerator CardDropDown(float time)
    {
        SetSpriteDepth();
        float posThisCard = (2 * (row - 1));
        float posWorstCase = (- 2 * row);
        float dist = Mathf.Max(Mathf.Abs(posThisCard - posWorstCase) + 3f, minLiftUp);
        float startZ = tr.localPosition.z;
        float endZ = startZ - dist;
        Vector3 localPos = tr.localPosition;
        localPos.z = endZ;
        tr.localPosition = localPos;
        while (!CanDropDown)
        {
            yield break;
        }
        float reverseTimeRatio = 1.0f / time;
        float startTime = Time.time;
        float t;
        do
        {
            yield return new WaitForEndOfFrame();
            t = (Time.time - startTime) * reverseTimeRatio;
            if (t > 1.0f)
            {
                t = 1.0f;
            }
            float newZ = Mathf.Lerp(endZ, startZ, t);
            localPos = tr.localPosition;
            localPos.z = newZ;
            tr.localPosition = localPos;
        }
        while (t < 1.0f);
    }

    private void StartTranslation()
    {
        // The depth cutter is applied one frame after the zoom starts.
        StartCoroutine(SetDepthCutterCo());
        _CardTable.StartZoomOnCard(this);
    }

    IEnumerator SetDepthCutterCo()
    {
        yield return null;
        SetDepthCutter();
    }

    /// <summary>
    /// Switches recto material 1 to the depthCutter shader, keeps the main art and blanks the
    /// skull, lock and FX layers; SetCardTex undoes the shader switch.
    /// </summary>
    public void SetDepthCutter()
    {
        notEmptyGrayPlane.SetActive(false);
        Renderer rend = recto.GetComponent<Renderer>();
        rend.materials[1].shader = depthCutter;
        rend.materials[1].mainTexture = GetMainTex();
        rend.materials[2].mainTexture = emptyTex;
        rend.materials[3].mainTexture = emptyTex;
        rend.materials[4].mainTexture = emptyTex;
    }

    //Go to the room associated to the card
    public void GotoRoom()
    {
        // Hides the level name, then routes by room kind. Skip cards open the confirmation and
        // stop. Non-combat rooms pause the music and use the special-room camera, and combat rooms
        // use the level camera, with the special light only on level 6.
        scr_PanelManager.Instance.GetPanelLevel().ActivateLevelName(false);

        if (isBlockingExit)
        {
            _CardTable.blockingCard = null;
        }
        if (config.isSkip)
        {
            OpenSkipConfirm();
            return;
        }
        else if (config.roomType != roomTypeEnum.Combat)
        {
            LoF_AudioManager.Instance.Pause_CurrentMusic();
            scr_GOList.Instance.GetCameraScript().SetForSpecialRoom();
        }
        else
        {
            scr_GOList.Instance.GetCameraScript().SetForLevel();
        }
        scr_GOList.Instance.GetCameraScript().SetSpecialLight(scr_GameManager.levelIndex == 6 && config.roomType == roomTypeEnum.Combat);

        if (config.roomType == roomTypeEnum.Glyph)
        {
            // Pausing is allowed again on entering a glyph room.
            scr_InGamePauseButton.canPause = true;
        }

        // Upgrade-type rooms switch the game state to UpgradeCard and open the upgrade screen
        // instead of zooming into a room.
        if (config.roomType == roomTypeEnum.Upgrade ||
           (config.roomType == roomTypeEnum.Mystery && config.special == specialRoom.Upgrade) ||
           (config.roomType == roomTypeEnum.Glyph && config.special == specialRoom.Glyph_Upgrade))
        {
            scr_GameManager.Instance.currentGameState.currentLevelState = inGameState.UpgradeCard;
            LoF_AudioManager.Instance.Play_Music(LoF_AudioManager.Instance.musics.upgradeScreen, "upgrade_status", 0);
            StartCoroutine(_Level.EnterUpgradeRoom(config));
            if (scr_GameManager.Instance.inTutorial == InTutorialEnum.CardsTutorial)
            {
                scr_PanelManager.Instance.HideThisPanel("Tuto");
            }
        }
        else
        {
            // Every other room zooms into the card and starts the room by ID. Combat music depends
            // on the level index 1 to 6 and is skipped for rooms that were boss rune rooms.
            // Non-combat rooms get ambience plus music chosen by special type, and trap upgrade
            // rooms use the prison music.
            StartTranslation();
            //Hide PressGlyphKey tutorial indicator
            if (_CardTable.GlyphKeyicon != null)
            {
                _CardTable.GlyphKeyicon.SetVisibility(false);
            }
            _Level.StartRoom(config.roomID);
            if (config.roomType == roomTypeEnum.Combat)
            {
                scr_PanelManager.Instance.tableMusicIsOn = false;
                if (!config.WasBossRune)
                {
                    switch (scr_GameManager.levelIndex)
                    {
                        case 1:
                            LoF_AudioManager.Instance.Play_Music(LoF_AudioManager.Instance.musics.lvl1Music, "combat_status", 2);
                            break;
                        case 2:
                            LoF_AudioManager.Instance.Play_Music(LoF_AudioManager.Instance.musics.lvl2Music, "combat_status", 2);
                            break;
                        case 3:
                            LoF_AudioManager.Instance.Play_Music(LoF_AudioManager.Instance.musics.lvl3Music, "combat_status", 2);
                            break;
                        case 4:
                            LoF_AudioManager.Instance.Play_Music(LoF_AudioManager.Instance.musics.lvl4Music, "combat_status", 2);
                            break;
                        case 5:
                            LoF_AudioManager.Instance.Play_Music(LoF_AudioManager.Instance.musics.lvl5Music, "combat_status", 2);
                            break;
                        case 6:
                            LoF_AudioManager.Instance.Play_Music(LoF_AudioManager.Instance.musics.lvl6Music, "combat_status", 2);
                            break;
                    }
                }
            }
            else
            {
                LoF_AudioManager.Instance.StartAmbiance(config.roomType, config.special);
                switch (config.special)
                {

                    case specialRoom.Upgrade:
                        if (config.isTrap)
                        {
                            LoF_AudioManager.Instance.Play_Music(LoF_AudioManager.Instance.musics.prisonRoom);
                        }
                        else
                        {
                            LoF_AudioManager.Instance.Play_Music(LoF_AudioManager.Instance.musics.upgradeScreen, "upgrade_status", 0);
                        }
                        break;

                    case specialRoom.SmallChest:
                    case specialRoom.MediumChest:
                    case specialRoom.LargeChest:
                    case specialRoom.BigKarma:
                    case specialRoom.Glyph:
                    case specialRoom.Secret:
                    case specialRoom.Glyph_Upgrade:
                    case specialRoom.Glyph_Health:
                    case specialRoom.Ressource:
                    case specialRoom.RandomLoot:
                        LoF_AudioManager.Instance.Play_Music(LoF_AudioManager.Instance.musics.treasureRoom);
                        break;
                    case specialRoom.Prison:
                    case specialRoom.Baby:
                        LoF_AudioManager.Instance.Play_Music(LoF_AudioManager.Instance.musics.prisonRoom);
                        break;
                    case specialRoom.Sacrificial:
                        LoF_AudioManager.Instance.Play_Music(LoF_AudioManager.Instance.musics.sacrificialAltarRoom);
                        break;
                    case specialRoom.Shop:
                    case specialRoom.DoubleShop:
                        LoF_AudioManager.Instance.Play_Music(LoF_AudioManager.Instance.musics.shopRoom);
                        break;
                }
            }
        }

        

    }

    /// <summary>
    /// Reuses the shared Confirm panel. It sets the text, turns off the panel's own filter in
    /// favour of the black filter, and adds the yes and no delegates to its buttons.
    /// </summary>
    private void OpenSkipConfirm()
    {
        UIPanel confirmPanel = scr_PanelManager.Instance.GetOrAddPanel("Confirm");

        scr_PanelConfirmation panelConfirmation = confirmPanel.GetComponent<scr_PanelConfirmation>();

        panelConfirmation.label.text = Localization.Get("ConfirmSkip");
        panelConfirmation.filter.enabled = false;

        scr_PanelManager.Instance.EnableBlackFilter(true, false);

        EventDelegate yesDelegate = new EventDelegate(() =>
                                   {
                                       // The skip coroutine runs on the panel manager, so it keeps
                                       // running if this card's object is deactivated.
                                       scr_PanelManager.Instance.StartCoroutine(SkipLevelCo());
                                   }
                              );
        EventDelegate noDelegate = new EventDelegate(() =>
                                  {
                                      // Cancel releases the entering flag and reruns
                                      // SetCardStatus. Because OnClick already set
                                      // _IsReadyForBecomeGrey, this greys the skip card, or
                                      // destroys it if it is blocking.
                                      if (scr_PanelManager.Instance.LockButtons())
                                      {
                                          LoF_AudioUtilities.PlaySFX(LoF_AudioManager.Instance.uiSFX.menuBack, false);
                                          _CardTable.enteringCard = false;
                                          //SecurityCheck
                                          this.SetCardStatus();
                                          scr_PanelManager.Instance.DeletePanel("Confirm", true);
                                          scr_PanelManager.Instance.EnableBlackFilter(false, false);
                                      }
                                  }
                             );

        panelConfirmation.buttonYes.onClick.Add(yesDelegate);
        panelConfirmation.buttonNo.onClick.Add(noDelegate);
    }

    /// <summary>
    /// Counts the boss rune only while bossRuneFound is below levelIndex. It then restores avatar
    /// control, hides the card list of the tower or tutorial table, completes the level, and behind
    /// a full black screen swaps the Confirm panel for BossRuneFound.
    /// </summary>
    private IEnumerator SkipLevelCo()
    {
        if (scr_GameManager.bossRuneFound < scr_GameManager.levelIndex)
        {
            scr_GameManager.bossRuneFound++;
        }
        scr_GOList.Instance.GetCurrentAvatarScript().PauseControls(false);
        scr_GOList.Instance.GetCurrentAvatarScript().RemoveInvincibility(invincibility.Meta);

        if (scr_GameManager.Instance.inTutorial != InTutorialEnum.CardsTutorial)
        {
            scr_PanelManager.Instance.Get3DKit("Tower").GetComponent<scr_CardTable>().cardList.SetActive(false);
        }
        else
        {
            scr_PanelManager.Instance.Get3DKit("TowerTutorial").GetComponent<scr_CardTableForTuto>().cardList.SetActive(false);
        }

        scr_ResourceManager.Instance.currentLevel.CompleteLevel();

        yield return scr_PanelManager.Instance.EnableSuperBlackScreen(true, false);
        scr_PanelManager.Instance.DeletePanel("Confirm", true);
        scr_PanelManager.Instance.EnableBlackFilter(false, true);

        scr_PanelManager.Instance.GetOrAddPanel("BossRuneFound");
        yield return scr_PanelManager.Instance.EnableSuperBlackScreen(false, false);
    }

    //SecurityChecks
    public bool Openable()
    {
        // Checks in order: a bought upgrade room, a visited trap and a room that cannot be entered
        // are refused, and unlocked rooms pass. Locked rooms need a glyph key for glyph cards, or
        // a Key resource otherwise. Nothing is spent here.
        if (config.upgradePurchased && config.special == specialRoom.Upgrade)
            return false;
        if (config.isTrap && config.visited)
            return false;
        if (config.enterable == false)
            return false;
        if (config.locked == false)
            return true;
        else
        {
            //Is it a glyph/breakeable_card or the usual stuff?                
            return (config.roomType == roomTypeEnum.Glyph ?
                scr_GOList.Instance.GetCurrentAvatarScript().glyphKey > 0 :
                scr_ResourceManager.Instance.GetResource(resourceType.Key) > 0);
        }
    }

    /// <summary>
    /// Calls Openable first, then pays. Unlocked rooms just save. Locked glyph cards use a glyph
    /// key, record analytics and start the unlock animation. Other locked rooms take one Key, show
    /// the -1 at 50 left and 150 below the card in NGUI coordinates, and count stats. Each success
    /// saves the game.
    /// </summary>
    protected virtual bool Open()
    {
        if (!Openable())
        {
            return false;
        }

        if (config.locked == false)
        {
            scr_SaveManager.instance.SaveCurrentState();
            return true;
        }
        else
        {
            if (config.roomType == roomTypeEnum.Glyph)
            {
                LoF_AudioUtilities.PlaySFX(LoF_AudioManager.Instance.uiSFX.cardTapUnlock, false);
                scr_GOList.Instance.GetCurrentAvatarScript().UseGlyphKey();
                switch (config.special)
                {
                    case specialRoom.Glyph:
                        scr_Analytic.Instance.UseGlyphCard(GlyphCardUsed.Glyph);
                        break;
                    case specialRoom.Glyph_Health:
                        scr_Analytic.Instance.UseGlyphCard(GlyphCardUsed.Health);
                        break;
                    case specialRoom.Glyph_Upgrade:
                        scr_Analytic.Instance.UseGlyphCard(GlyphCardUsed.Skill);
                        break;
                }

                RemoveLock();
                scr_SaveManager.instance.SaveCurrentState();                
                return true;
            }
            else
            {
                LoF_AudioUtilities.PlaySFX(LoF_AudioManager.Instance.uiSFX.cardTapUnlock, false);

                Vector2 pos = LoF.Utils.ScreenPosToNGUI(scr_GOList.Instance.uiCamera3d.GetComponent<Camera>().WorldToScreenPoint(this.tr.position));
                pos.x -= 50;
                pos.y -= 150;
                scr_ResourceManager.Instance.SetResourceChanges(resourceType.Key, -1, pos);
                scr_StatsManager.Instance.AddStat("KeyUsed_OnCards", 1);

                if (config.roomType.ToString() == "Mystery")
                    scr_StatsManager.Instance.AddStat("KeyUsed_OnMysteryCards", 1);

                RemoveLock();
                scr_SaveManager.instance.SaveCurrentState();
                return true;
            }
            
        }
    }

    /// <summary>
    /// Marks the room as closed and empty, then greys it. With a lock, greying waits 0.35 s,
    /// matching RemoveLock's delay before the lock art is cleared.
    /// </summary>
    public void GetBypassed()
    {
        config.enterable = false;
        config.ResetContainData();
        if (config.locked)
        {
            RemoveLock();
            this.Invoke("BecomeGrey", 0.35f);
            StartChangedFX(true, 0.35f);
        }
        else
        {
            BecomeGrey();
            StartChangedFX(true, 0f);
        }
    }

    /// <summary>
    /// Timeline: the lock animation plays, its FX appears at 0.33 s, and at 1.75 s the overlay is
    /// destroyed and the good change FX starts. At 2.75 s the flag clears, the carpet panel hides
    /// and GotoRoom runs. Needs the overlay created in Init.
    /// </summary>
    private IEnumerator OpenGlyphCard()
    {
        _PlayingUnlockAnim = true;
        _GlyphCard.glyphKeyPosessed.SetActive(false);
        _GlyphCard.glyphKey.SetActive(true);
        _GlyphCard.glyphAnimator.Play("Unlock");
        _GlyphCard.glyphAnimator.speed = 1;
        yield return new WaitForSeconds(0.33f);
        if (_GlyphCard.fxPrefab1)
        {
            _GlyphCard.fxPrefab1.SetActive(true);
            Destroy(_GlyphCard.fxPrefab1, 2f);
        }
        yield return new WaitForSeconds(1.42f);
        Destroy(_GlyphCard.gameObject);
        StartChangedFX(true, 0f);
        yield return new WaitForSeconds(1f);
        _PlayingUnlockAnim = false;
        if (_CardTable.cardCarpet.carpetActive)
            _CardTable.cardCarpet.HidePanelExternal();
        GotoRoom();
    }

    /// <summary>
    /// Glyph cards animate their overlay. Other cards spawn unlockFXPrefab at the card, kept for 2
    /// s, and clear the lock layer after 0.35 s, or clear it at once when there is no prefab.
    /// config.locked becomes false at once in every branch.
    /// </summary>
    public virtual void RemoveLock()
    {
        if (config.roomType == roomTypeEnum.Glyph)
        {
            StartCoroutine(OpenGlyphCard());
        }
        else if(unlockFXPrefab)
        {
            GameObject fxUnlock = Instantiate(unlockFXPrefab) as GameObject;
            fxUnlock.transform.parent = tr;
            fxUnlock.transform.localPosition = new Vector3(0, 0, 2.0f);
            fxUnlock.transform.rotation = Quaternion.identity;
            fxUnlock.transform.localScale = Vector3.one;
            // Detached after placement, so the effect stays where the card was.
            fxUnlock.transform.parent = null;
            Destroy(fxUnlock, 2f);
            _PlayingUnlockAnim = true;
            Invoke("RemoveLockTex", 0.35f);
        }
        else
        {
            RemoveLockTex();
        }
        config.locked = false;
    }

    private void RemoveLockTex()
    {
        // Clears only the recto lock layer, not the translucent copy.
        recto.GetComponent<Renderer>().materials[3].mainTexture = emptyTex;
    }

    /// <summary>
    /// Unlocks the cards below first. Greying then flips the depth direction (see CalculateDepth)
    /// and selects the grey background, and the overlay marks grey cards that can still be entered.
    /// </summary>
    public void BecomeGrey()
    {
        UnlockCardBelow();
        config.colorType = colorType.Grey;
        SetSpriteDepth();
        SetCardTex();
        notEmptyGrayPlane.SetActive(config.enterable);
    }

    /// <summary>
    /// The two cards beneath are roomID + row and roomID + row + 1, so ID 1 in row 2 opens 3 and 4.
    /// Boss rune cards also queue ID -1. Nothing happens in the cards tutorial.
    /// </summary>
    private void UnlockCardBelow()
    {
        if (scr_GameManager.Instance.inTutorial == InTutorialEnum.CardsTutorial)
            return;

        _CardTable.AddCardToUnlock(config.roomID + row);
        _CardTable.AddCardToUnlock(config.roomID + row + 1);

        if (isBossRuneCard)
            _CardTable.AddCardToUnlock(-1);

        _CardTable.UnlockCards(false);
    }

    public void Unlock()
    {
        Unlock(false);
    }

    /// <summary>
    /// A face-up card returns unless forced. Glyph cards, and forced carpet cards with toFaceUp,
    /// turn at 100 times the animator speed.
    /// </summary>
    public void Unlock(bool forced)
    {
        if (config.faceUp && !forced)
            return;
        
        SetFxActive(glyphKeyFX, false);

        if (!_IsHidden)
        {
            PlayTurn();
        }

        if ((config.roomType == roomTypeEnum.Glyph || forced && config.toFaceUp && (config.roomID > 999)))
        {
            card.GetComponent<Animator>().speed = 100;
        }

        // Depth and textures read faceDown, so it is cleared before they are rebuilt.
        config.faceDown = false;

        SetSpriteDepth();
        SetCardTex();

        // A face-up card is no longer translucent itself; its two cards below become candidates
        // instead.
        SetCanBeTranslucent(false);

        _CardTable.AddCardTranslucent(config.roomID + row);
        _CardTable.AddCardTranslucent(config.roomID + row + 1);


        // A revealed trap that can be cleared unlocks the cards below at once, as does a skip
        // card.
        if (config.isTrap && CanClearTrap())
        {
            ClearTrap();
        }

        if (config.isSkip)
        {
            UnlockCardBelow();
        }

        LoF_AudioUtilities.PlaySFX(LoF_AudioManager.Instance.uiSFX.cardFlip, false);
    }

    public void RevealGlyphKey(bool forceReveal = false)
    {
        // Needs a glyph key in the room and, unless forced, CanRevealGlyphKey. An unforced reveal
        // also marks the room for forced translucency.
        if (!config.containGlyphKey || (!CanRevealGlyphKey() && !forceReveal)) return;
        if (!forceReveal) config._ForceTranslucent = true;
        glyphKeyRevealed = true;
        SetFxActive(glyphKeyFX, true);
    }

    public void RevealTrap()
    {
        // Reveals only trap rooms that CanRevealTrap allows, marking them for forced translucency;
        // a face-up trap that can be cleared unlocks the cards below.
        if (!config.isTrap) return;
        if (!CanRevealTrap()) return;
        config._ForceTranslucent = true;
        trapRevealed = true;
        SetFxActive(trapCardConstantFX, true);

        if (this.isFlippedUp && CanClearTrap())
        {
            ClearTrap();
        }
    }

    void ClearTrap()
    {
        UnlockCardBelow();
    }

    public void ForceTranslucent()
    {
        // Forces translucency and a glyph key reveal regardless of passives.
        config._ForceTranslucent = true;
        SetCanBeTranslucent(true);
        RevealGlyphKey(true);
    }

    public void SetCanBeTranslucent(bool activate)
    {
        // Enabling also tries to reveal a trap and a glyph key, which succeed only under forced
        // translucency or the see-through or trap-detection passives.
        config._CanBeTranslucent = activate;
        CheckTranslucence();

        if (activate)
        {
            RevealTrap();
            RevealGlyphKey();
        }
    }

    void CheckTranslucence()
    {
        translucentRecto.SetActive(IsTranlucent());
    }

    public bool IsTranlucent()
    {
        // True for a face-down card not queued to turn up that has forced translucency, or for any
        // candidate card while the see-through passive is active.
        return (config.faceDown &&
                !config.toFaceUp &&
                config._ForceTranslucent)
                || (scr_PowerInfoManager.instance.passive.cardSeeThrough.IsActive && config._CanBeTranslucent);
    }

    public bool CanRevealGlyphKey()
    {
        // Never for visited rooms. Otherwise it needs forced translucency, or the see-through
        // passive on a candidate card or a face-up card.
        return ((config._ForceTranslucent
                || (scr_PowerInfoManager.instance.passive.cardSeeThrough.IsActive &&
                    (config._CanBeTranslucent || isFlippedUp)))
                && !config.visited);
    }

    public bool CanRevealTrap()
    {
        // The trap-detection passive alone reveals any trap, whatever the translucency state.
        return (config._ForceTranslucent ||
            ((scr_PowerInfoManager.instance.passive.cardSeeThrough.IsActive && config._CanBeTranslucent) ||
             (scr_PowerInfoManager.instance.passive.mukaiTrapDetection.IsActive)));
    }

    public bool CanClearTrap()
    {
        return trapRevealed && CanRevealTrap();
    }

    /// <summary>
    /// Icons appear only on visited rooms. Each shown icon takes the next slot in iconsPosition, so
    /// the call order fixes the layout, and iconsPosition needs a slot for every shown icon.
    /// Passing false removes every icon except a revealed glyph key in a chest room.
    /// </summary>
    public void DisplayIcons(bool show)
    {
        if(!config.visited)
            return;
        
        AmountOfDisplayedIcons = 0;
        
        // Outside tutorials, shop icons show unless the room is a trap; in tutorials they show
        // only while the player holds no keys.
        bool shopCondition = scr_GameManager.Instance.inTutorial == 
            InTutorialEnum.NotInTutorial ? (config.containShop && !config.isTrap): 
                                           (config.containShop && !(scr_ResourceManager.Instance.GetResource(resourceType.Key) > 0));
        
        cardIcons_Params.myShopSprite1 = this.ProcessIcon(cardIcons_Params.shopIcon1, ref cardIcons_Params.myShopSprite1, show && shopCondition);
        cardIcons_Params.myShopSprite2 = this.ProcessIcon(cardIcons_Params.shopIcon2, ref cardIcons_Params.myShopSprite2, show && shopCondition);
        cardIcons_Params.myShopSprite3 = this.ProcessIcon(cardIcons_Params.shopIcon3, ref cardIcons_Params.myShopSprite3, show && shopCondition);
        // The mana icon is always removed.
        cardIcons_Params.myManaSprite = this.ProcessIcon(cardIcons_Params.manaIcon, ref cardIcons_Params.myManaSprite, false);
        
        cardIcons_Params.myKeySprite = this.ProcessIcon(cardIcons_Params.keyIcon, ref cardIcons_Params.myKeySprite, show && config.containKey);
        // A revealed glyph key in a chest room shows even when show is false.
        cardIcons_Params.myGlyphKeySprite = this.ProcessIcon(cardIcons_Params.glyphKeyIcon, 
                                                ref cardIcons_Params.myGlyphKeySprite,
                                                (show && config.containGlyphKeyLoot) ||
                                                (this.glyphKeyRevealed && config.containGlyphKey && config.containChest));
        cardIcons_Params.myHealthSprite = this.ProcessIcon(cardIcons_Params.healthIcon, ref cardIcons_Params.myHealthSprite, show && config.containHealth);
        cardIcons_Params.myMaxHealthSprite = this.ProcessIcon(cardIcons_Params.maxHealthIcon, ref cardIcons_Params.myMaxHealthSprite, show && config.containMaxHealth);
        cardIcons_Params.myPowerSprite = this.ProcessIcon(cardIcons_Params.powerIcon, ref cardIcons_Params.myPowerSprite, show && config.containPower);
        cardIcons_Params.myKarmaSprite = this.ProcessIcon(cardIcons_Params.karmaIcon, ref cardIcons_Params.myKarmaSprite, show && config.containKarma);
        cardIcons_Params.myChestSprite = this.ProcessIcon(cardIcons_Params.chestIcon, ref cardIcons_Params.myChestSprite, show && config.containChest);
        
        
        // The boss rune icon has its own position and scale but still advances the slot counter.
        cardIcons_Params.myBossRuneSprite = this.ProcessIcon(cardIcons_Params.bossRuneIcon, ref cardIcons_Params.myBossRuneSprite, show && config.containBossRune, true);
        
        cardIcons_Params.myGlyphSprite = this.ProcessIcon(cardIcons_Params.glyphIcon, ref cardIcons_Params.myGlyphSprite, show && config.containGlyph);
        cardIcons_Params.myUpgradeSprite = this.ProcessIcon(cardIcons_Params.upgradeIcon, ref cardIcons_Params.myUpgradeSprite, show && config.containUpgrade);
        cardIcons_Params.myMaxGlyphSprite = this.ProcessIcon(cardIcons_Params.maxGlyphIcon, ref cardIcons_Params.myMaxGlyphSprite, show && config.containMaxGlyph);
        cardIcons_Params.myMaxMobilitySprite = this.ProcessIcon(cardIcons_Params.maxMobilityIcon, ref cardIcons_Params.myMaxMobilitySprite, show && config.containMaxMobility);
        cardIcons_Params.myExtraCardSprite = this.ProcessIcon(cardIcons_Params.extraCardIcon, ref cardIcons_Params.myExtraCardSprite, show && config.containExtraCard);
        cardIcons_Params.myBossRevealSprite = this.ProcessIcon(cardIcons_Params.bossRevealIcon, ref cardIcons_Params.myBossRevealSprite, show && config.containBossReveal);

        cardIcons_Params.myCompassSprite = this.ProcessIcon(cardIcons_Params.compassIcon, ref cardIcons_Params.myCompassSprite, show && config.containCompass);

        cardIcons_Params.myBypassSprite = this.ProcessIcon(cardIcons_Params.bypassIcon, ref cardIcons_Params.myBypassSprite, show && config.containBypass);
    }

    /// <summary>
    /// Shows icons only on face-up cards. It creates the sprite under cardPanel on first use,
    /// places it and counts it; otherwise it destroys the sprite. It returns the same reference it
    /// stores through ref.
    /// </summary>
    private GameObject ProcessIcon(GameObject prefab, ref GameObject sprite, bool show, bool isBoss = false)
    {
        if (show && isFlippedUp)
        {
            if (!sprite)
            {
                //We instanciate the sprite
                sprite = NGUITools.AddChild(cardIcons_Params.cardPanel, prefab);
                sprite.transform.localScale = Vector3.one * (isBoss ? cardIcons_Params.bossIconScale : cardIcons_Params.iconScale);
            }

            //We repostion the sprite based on the AmountOfDisplayedIcons
            sprite.transform.localPosition = isBoss ? cardIcons_Params.bossIconPosition : cardIcons_Params.iconsPosition[this.AmountOfDisplayedIcons];

            this.AmountOfDisplayedIcons++;
        }
        else
        {
            if (sprite)
            {
                NGUITools.Destroy(sprite);
            }
        }

        return sprite;
    }

    /// <summary>
    /// Inspector set of icon prefabs and layout values; the NonSerialized fields below hold the
    /// live instances that ProcessIcon creates.
    /// </summary>
    [System.Serializable]
    public class CardIcons_Parameters
    {
        public GameObject cardPanel;
        public GameObject manaIcon;
        public GameObject keyIcon;
        public GameObject healthIcon;
        public GameObject powerIcon;
        public GameObject karmaIcon;
        public GameObject shopIcon1;
        public GameObject shopIcon2;
        public GameObject shopIcon3;
        public GameObject chestIcon;
        public GameObject bossRuneIcon;


        public GameObject glyphIcon;
        public GameObject upgradeIcon;
        public GameObject maxHealthIcon;
        public GameObject glyphKeyIcon;
        public GameObject maxGlyphIcon;
        public GameObject maxMobilityIcon;
        public GameObject extraCardIcon;
        public GameObject bossRevealIcon;
        
        public GameObject compassIcon;
        public GameObject bypassIcon;

        /// <summary>
        /// One position per icon slot, indexed by AmountOfDisplayedIcons.
        /// </summary>
        public Vector3[] iconsPosition;
        public float iconScale;
        public Vector3 bossIconPosition;
        public float bossIconScale;

        [System.NonSerialized]
        public GameObject myManaSprite;
        [System.NonSerialized]
        public GameObject myKeySprite;
        [System.NonSerialized]
        public GameObject myHealthSprite;
        [System.NonSerialized]
        public GameObject myPowerSprite;
        [System.NonSerialized]
        public GameObject myKarmaSprite;
        [System.NonSerialized]
        public GameObject myShopSprite1;
        [System.NonSerialized]
        public GameObject myShopSprite2;
        [System.NonSerialized]
        public GameObject myShopSprite3;
        [System.NonSerialized]
        public GameObject myChestSprite;
        [System.NonSerialized]
        public GameObject myBossRuneSprite;
        [System.NonSerialized]
        public GameObject myGlyphSprite;
        [System.NonSerialized]
        public GameObject myUpgradeSprite;
        [System.NonSerialized]
        public GameObject myMaxHealthSprite;
        [System.NonSerialized]
        public GameObject myGlyphKeySprite;
        [System.NonSerialized]
        public GameObject myMaxGlyphSprite;
        [System.NonSerialized]
        public GameObject myMaxMobilitySprite;
        [System.NonSerialized]
        public GameObject myExtraCardSprite;
        [System.NonSerialized]
        public GameObject myBossRevealSprite;
        [System.NonSerialized]
        public GameObject myCompassSprite;
        [System.NonSerialized]
        public GameObject myBypassSprite;
    }

    private void EnableFx(GameObject fxToEnable)
    {
        // Turns the object on for 0.3 s, then DisableFx turns it off.
        fxToEnable.SetActive(true);
        StartCoroutine(DisableFx(fxToEnable));
    }

    private IEnumerator DisableFx(GameObject fxToDisable)
    {
        yield return new WaitForSeconds(0.3f);
        fxToDisable.SetActive(false);
    }

    public void ActiveFxFor(float time, GameObject fxToActivate)
    {
        StartCoroutine(ActivateFxForCo(time, fxToActivate));
    }

    /// <summary>
    /// Shows the given FX together with the background planes on both faces for the given time,
    /// then hides all three.
    /// </summary>
    IEnumerator ActivateFxForCo(float time, GameObject fxToActivate)
    {
        backgroundFXRecto.SetActive(true);
        backgroundFXVerso.SetActive(true);
        SetFxActive(fxToActivate, true);
        yield return new WaitForSeconds(time);
        SetFxActive(fxToActivate, false);
        backgroundFXRecto.SetActive(false);
        backgroundFXVerso.SetActive(false);
    }
}
