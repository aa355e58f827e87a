/*
 * Builds and runs the level's card table. Init scales the card list and starts InitCo, which waits
 * out the shuffle and then launches BuildCardArray and adds the starting extra cards.
 * BuildCardArray makes one card per room config, puts it in cards (roomID below 1000) or
 * extraCards (1000 and up), throws the main cards and starts unlocking. It then waits until
 * CardEnterable before handing the table to the power manager and saving. _CardAnimTimer,
 * enteringCard, _WaitingForCardChoice, arrayBuilt and the carpet's busy flag together decide when
 * a card may be entered or the extra cards shown. Powers pass through powerOnUse: HighlightCards
 * marks targets, CheckActivatingPowerup forwards clicks and EndPower undoes both. ZoomOnCardCo and
 * ZoomOutCardCo move the whole table toward the camera and back again.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Random = UnityEngine.Random;

public class scr_CardTable : MonoBehaviour
{
    public scr_CardPowerManager powerManager {get; set;}
    [HideInInspector]
    public List<scr_Card> cards {get;set;}
    [HideInInspector]
    public List<scr_Card> extraCards {get;set;}
    [HideInInspector]
    public scr_Card blockingCard {get;set;}
    [HideInInspector]
    public List<scr_Card> cardsToUnlock {get;set;}

    /// <summary>
    /// Set only by SetCardScale from the row count and applied to cardList's local scale.
    /// </summary>
    protected float _CardScale;
	public float delayShuffle = 2.4f;
    public float cardThrownSpeed = 8;
    public float putAwayDelay = 0.2f;
    public float delayBetweenCardThrow = 0.15f;
    public float delayBetweenCardTurn = 0.2f;

    /// <summary>
    /// Counts down every frame in Update. UnlockCard sets it to cardAnimTime, and CardEnterable
    /// stays false while it is positive.
    /// </summary>
    protected float _CardAnimTimer;
    /// <summary>
    /// Counts down in Update. The slide methods set it, and ShowExtraCards refuses while it is
    /// positive so a new slide cannot start over a running one.
    /// </summary>
    protected float _CardMovementTimer;

    public float cardAnimTime = 1;
    public float cardMovementTime = 1;
    public float enteringCardTime = 1.25f;
    public float exitingCardTime = 0.625f;

    public GameObject emptyCard;
    public GameObject cardList;
    public GameObject extraCardList;
    public GameObject exitBlockerEmplacement;
    /// <summary>
    /// World position that main cards are thrown from in BuildCardArray.
    /// </summary>
    public GameObject throwingCardStartPos;
    /// <summary>
    /// Off-carpet positions that extra cards slide in from and out to. New extra cards are first
    /// parked at the left one.
    /// </summary>
    public GameObject slidingExtraCardRightPos;
    public GameObject slidingExtraCardLeftPos;
    public GameObject runes;
    public GameObject runeDummy;
    public GameObject runesFx;
    public GameObject shuffler;
    public scr_RunesPrefabContainer runePrefabs;
   
    public scr_GlyphKey GlyphKeyicon;

    public UILabel infoLabel;
    public UIPanel cardFilter;

    /// <summary>
    /// Set true for the zoom-out and cleared when either zoom coroutine or OnEnableCo ends. While
    /// true it blocks CardEnterable and ShowExtraCards.
    /// </summary>
    public bool enteringCard {get; set; }
    /// <summary>
    /// Set by ShowExtraCards. Cheat reads it to decide which list gets its locks broken.
    /// </summary>
    public bool _ExtraCardsShown;
    /// <summary>
    /// Advances on each Cheat call, so repeated presses step through its stages.
    /// </summary>
    protected int _CheatIndex;

    public Renderer background;
    public Texture backgroundTextureAct1;
    public Texture backgroundTextureAct2;

    [HideInInspector]
    public scr_CardPower powerOnUse { get; set; }

    /// <summary>
    /// True from HighlightCards until EndPower. While set, CardEnterable and ShowExtraCards refuse
    /// and CheckActivatingPowerup takes clicks.
    /// </summary>
    protected bool _WaitingForCardChoice;
    public List<GameObject> powerButtonEmplacement;

    /// <summary>
    /// Set once BuildCardArray has thrown and unlocked the cards. CardEnterable needs it.
    /// </summary>
    public bool arrayBuilt {get; protected set;}
    public scr_CardDeck extraCardDeck;
    public scr_CardCarpet cardCarpet;

    /// <summary>
    /// Read and cleared by OnEnableCo: when set, the carpets are hidden at once instead of animated
    /// away.
    /// </summary>
    public bool resetCarpet = false;
    
    public scr_Panel_MenuWrapper widescreenManager;

    /// <summary>
    /// True from Awake until BuildCardArray has waited for CardEnterable at its end.
    /// </summary>
    public bool DelayStuff { get; set; }

    
	void Awake()
    {
        // Created here rather than in BuildCardArray. InitCo adds extra cards while BuildCardArray
        // is still running, and BuildCardArray never recreates extraCards.
        cardsToUnlock = new List<scr_Card>();
        extraCards = new List<scr_Card>();

        // Act 1 gets its own texture; any other act index uses the act 2 texture.
        background.material.mainTexture = scr_GameManager.actIndex == 1 ? backgroundTextureAct1 : backgroundTextureAct2;
        
        DelayStuff = true;
    }

	/// <summary>
	/// Pausing and the talent button are switched off here and switched back on by BuildCardArray
	/// once the cards are dealt.
	/// </summary>
	public virtual void Init(int rowNb) 
	{
        // With Skip set, the shuffler is hidden and InitCo skips the delayShuffle wait, so dealing
        // starts at once.
        if (scr_DevManager.Instance.Skip)
        {
            shuffler.SetActive(false);
        }
        else
        {
            shuffler.BroadcastMessage("StartShuffle");
        }

        SetCardScale(rowNb);
        scr_InGamePauseButton.canPause = false;
        if (scr_PanelManager.Instance.GetPanelLevel() != null && scr_PanelManager.Instance.GetPanelLevel().hudComponents.talentMenButton.activeInHierarchy)
        {
            scr_PanelManager.Instance.GetPanelLevel().hudComponents.talentMenButton.SendMessage("DisableCollider");
        }

        StartCoroutine(InitCo(rowNb));
    }

    /// <summary>
    /// StartCoroutine runs BuildCardArray up to its first yield before the lines below run. So
    /// saved extra-card configs are already in extraCards before any glyph card is added.
    /// </summary>
    IEnumerator InitCo(int rowNb)
    {
        if (!scr_DevManager.Instance.Skip)
        {
            yield return new WaitForSeconds(delayShuffle);
        }

        StartCoroutine(BuildCardArray(rowNb));

        // Starting extra cards are added only outside NoobMode, outside the cards tutorial and
        // when no saved state is being loaded. A loaded state brings back its own extra cards from
        // the room configs.
        if ((scr_GameManager.Instance.difficulty != Difficulty.NoobMode) &&
            (scr_GameManager.Instance.inTutorial != LoF.InTutorialEnum.CardsTutorial) &&
            (!scr_SaveManager.instance.saveStateLoading))
        {
            // -1 means no gold glyph. When goldCardType is 4, Random.Range(0, 3) picks index 0, 1
            // or 2, and the demo build always makes the second glyph gold.
            int goldIdx = -1;
            if (scr_ResourceManager.Instance.currentLevel.goldCardType == 4)
            {
                goldIdx = Random.Range(0, 3);
            }
            if (scr_GameManager.Instance.buildType == LoF.buildTypeEnum.Demo)
            {
                goldIdx = 1;
            }

            // _GlyphCardsMade makes these three a plain glyph, an upgrade glyph and a health
            // glyph, in that order.
            AddExtraCard(LoF.extraCardType.Glyph, goldIdx == 0, false);
            AddExtraCard(LoF.extraCardType.Glyph, goldIdx == 1, false);
            AddExtraCard(LoF.extraCardType.Glyph, goldIdx == 2, false);

            if (scr_PowerInfoManager.instance.passive.freeUpgrade.IsActive)
            {
                AddExtraCard(LoF.extraCardType.Upgrade, false, true);
            }
        }
        // The loaded state goes to the power manager and is then cleared, so later table builds
        // start fresh.
        if (scr_SaveManager.instance.saveStateLoading)
        {
            scr_CardPowerManager.instance.LoadState(scr_SaveManager.instance.saveStateLoading);
        }
        scr_SaveManager.instance.saveStateLoading = null;
    }

    /// <summary>
    /// Coroutine that deals the table. Main cards are thrown one by one with a delay that depends
    /// on the config count, then the right cards are unlocked for a demo, saved, normal or video
    /// start.
    /// </summary>
    IEnumerator BuildCardArray(int rowNb)
	{
		// Creation of the cards
	    cards = new List<scr_Card>();
	    cardsToUnlock = new List<scr_Card>();
	    _CardAnimTimer = float.PositiveInfinity;

	    List<scr_RoomConfig> cfgs = scr_ResourceManager.Instance.currentLevel.roomConfigList;


	    // Main ids sort ascending and extra ids (both at least 1000) sort descending. Example:
	    // 0,1,2,1000,1001 sorts to 0,1,2,1001,1000, and walking from the end yields extras 1000,
	    // 1001, then mains 2, 1, 0.
	    cfgs.Sort(delegate(scr_RoomConfig a, scr_RoomConfig b)
	    {
	        int returnVal = a.roomID.CompareTo(b.roomID);
	        if (a.roomID >= 1000 && b.roomID >= 1000)
	            returnVal *= -1;
	        return returnVal;
	    });

        // Any config with a roomID of 1000 or more selects the saved-state unlock path below.
        bool saved = false;
	    for (int i = cfgs.Count - 1; i >= 0; i--)
        {
            bool extraCard = cfgs[i].roomID >= 1000;
            if (extraCard)
            {
                saved = true;
            }
			GameObject parent = extraCard ? extraCardList : cardList;
            GameObject card = Instantiate(emptyCard, parent.transform.position, Quaternion.identity) as GameObject;
            scr_Card cardScr = card.GetComponent<scr_Card>();
            // cardScr.tr is reparented after Instantiate, so the card starts at the parent's
            // position, which is where Instantiate placed it.
            cardScr.tr.parent = parent.transform;

            cardScr.Init(cfgs[i]);

            if (extraCard)
            {
                extraCards.Add(cardScr);
                // Saved extra cards wait off-carpet at the left slide position until
                // BringInExtraCards moves them in.
                cardScr.tr.position = slidingExtraCardLeftPos.transform.position;
            }
            else
            {
                cards.Add(cardScr);

                // Room 0 is skipped here. It is the last main card and is thrown after the loop.
                if (cfgs[i].roomID != 0)
                {
                    StartCoroutine(cardScr.ThrowCard(throwingCardStartPos.transform.position, cardThrownSpeed));
                }
                if (cfgs[i].roomID != 0)
                {
                    // Per-card gap: 0.001 s under Skip, delayBetweenCardThrow below 35 configs,
                    // 0.001 s above 100 and 0.03 s otherwise. With 50 configs every card waits
                    // 0.03 s.
                    yield return new WaitForSeconds(scr_DevManager.Instance.Skip ? 0.001f : cfgs.Count < 35 ? delayBetweenCardThrow : ( cfgs.Count > 100 ? 0.001f : 0.03f ));
                }
			}
        }

        if (scr_GameManager.Instance.buildType != LoF.buildTypeEnum.Demo)
		{
			// Throws room 0 and waits for it to land before unlocking. In the demo build room 0 is
			// never thrown.
			yield return StartCoroutine(cards[cards.Count-1].ThrowCard(throwingCardStartPos.transform.position, cardThrownSpeed));
		}

		if (scr_DevManager.Instance.LevelForVideo)
		{
            VideoUnlock();
		}

        // Demo table with exactly three configs: every face-down card is revealed. Ids 0 through
        // cards.Count + 9 are queued so ids above the count are still found.
        if ((scr_GameManager.Instance.buildType == LoF.buildTypeEnum.Demo) && (cfgs.Count == 3))
        {


            for (int i = 0; i < cards.Count + 10; i++)
            {
                AddCardToUnlock(i);
            }

            for (int i = 0; i < cardsToUnlock.Count; i++)
            {
                // The stagger is capped so the whole sequence starts within five turn delays. With
                // delayBetweenCardTurn 0.2 and 10 cards each step is 0.1 s, so the last card
                // starts at 0.9 s.
                float delay = (cardsToUnlock.Count > 5) ? ((delayBetweenCardTurn * 5) / cardsToUnlock.Count) : delayBetweenCardTurn;
                cardsToUnlock[i].config.hidden = false;
                cardsToUnlock[i].ProcessHidden();
                StartCoroutine(UnlockCard(cardsToUnlock[i], i * delay, false));
            }
               
            cardsToUnlock.Clear(); 
		}
        else if (saved)
        {
            LoadUnlocked();
            UnlockCards(true);
        }
        else if (!scr_DevManager.Instance.LevelForVideo)
        {
            StartCoroutine(UnlockCard(cards[cards.Count - 1], 0, true));
        }
        else
        {
            StartCoroutine(VideoUnlock());
        }
        

        // Undoes the pause and talent-button lock set in Init.
        scr_InGamePauseButton.canPause = true;
        if (scr_PanelManager.Instance.GetPanelLevel() != null && scr_PanelManager.Instance.GetPanelLevel().hudComponents.talentMenButton.activeInHierarchy)
        {
            scr_PanelManager.Instance.GetPanelLevel().hudComponents.talentMenButton.SendMessage("EnableCollider");
        }

        scr_PanelManager.Instance.onEnteringTable = false;
        arrayBuilt = true;
        scr_PanelManager.Instance.GetPanelLevel().ActivateLevelName(true);
        if (scr_GameManager.Instance.difficulty == Difficulty.HardcoreMode)
        {
            scr_PanelManager.Instance.GetPanelLevel().ActivateHardIndicator(true);
        }
        // Demo setting that shows the boss rune on its card when that card is still face down and
        // not translucent.
        if (scr_GameManager.Instance.buildType == LoF.buildTypeEnum.Demo && scr_GameManager.Instance.demoSettings.revealBoss)
        {
            scr_Card bossCard = FindBossRuneCard();
            if (bossCard && bossCard.config.faceDown && !bossCard.IsTranlucent())
            {
                // Texture reset comes 0.05 s after the FX starts.
                yield return new WaitForSeconds(.5f);
                bossCard.overrideShowBossRune = true;
                bossCard.StartChangedFX(true);
                yield return new WaitForSeconds(.05f);
                bossCard.ResetCardTextures();
            }
        }
        
        // Level 3 in HardcoreMode with the avatar at full health plays an FX on every main card.
        if (scr_GameManager.levelIndex == 3 && scr_GameManager.Instance.currentDifficulty == Difficulty.HardcoreMode &&
            scr_GOList.Instance.GetCurrentAvatarScript().IsFullHealth())
        {
            foreach (var card in cards)
            {
                card.StartChtulhuFx();
            }
        }

        // Polls each frame until CardEnterable is true, which needs the unlock animation timer to
        // run out, before the power manager is set up and the state saved.
        while (!CardEnterable())
        {
            yield return null;
        }
        DelayStuff = false;
        scr_CardPowerManager.instance.ConfigureForNewLevel(this);
        scr_SaveManager.instance.SaveCurrentState();
    }

    /// <summary>
    /// Video capture mode: waits for the left mouse button, then flips room 0 and rooms 2, 4, 7 and
    /// 12, each one delay step after the previous.
    /// </summary>
    IEnumerator VideoUnlock()
    {
        while (!Input.GetMouseButton(0))
        {
            yield return null;
        }
        StartCoroutine(UnlockCard(cards[cards.Count - 1], 0, false));
        StartCoroutine(UnlockCard(getCard(2), scr_DevManager.Instance.delayBetweenCardTurnInCardVideo, false));
        StartCoroutine(UnlockCard(getCard(4), scr_DevManager.Instance.delayBetweenCardTurnInCardVideo * 2, false));
        StartCoroutine(UnlockCard(getCard(7), scr_DevManager.Instance.delayBetweenCardTurnInCardVideo * 3, false));
        StartCoroutine(UnlockCard(getCard(12), scr_DevManager.Instance.delayBetweenCardTurnInCardVideo * 4, false));
    }

    /// <summary>
    /// Linear search of the main cards by roomID. Returns null when no card matches.
    /// </summary>
    scr_Card getCard(int id)
    {
        foreach (scr_Card card in cards)
        {
            if (card.config.roomID == id)
            {
                return card;
            }
        }
        return null;
    }


	/// <summary>
	/// Rows 3 to 8 use fixed scales. Any other count uses 18 / rowNb, so 9 rows give 2 and 10 rows
	/// give 1.8.
	/// </summary>
	protected void SetCardScale(int rowNb) 
	{
		switch (rowNb) 
		{
			case 3:
				_CardScale = 4.5f;
				break;


			case 4:
				_CardScale = 3.9f;
				break;
			case 5:
				_CardScale = 3.3f;
				break;
			case 6:
				_CardScale = 2.925f;
				break;
			case 7:
				_CardScale = 2.55f;
				break;
			case 8:
				_CardScale = 2.25f;
				break;

            default:
                _CardScale = 18f / rowNb;
                break;
		}

        cardList.transform.localScale = new Vector3(_CardScale, _CardScale, 1);
	}

    /// <summary>
    /// cards is walked backward, so configs are written in ascending roomID with room 0 first,
    /// followed by the extra cards in list order.
    /// </summary>
    public void SaveState(scr_SaveState save)
    {
        List<scr_RoomConfig> cfgs = new List<scr_RoomConfig>();
        
        for(int i = cards.Count -1; i >= 0; i--)
        {
            if (cards[i].config.roomID == 0)
            {
                // Room 0 is stored with faceDown cleared. This changes the live config, not only
                // the saved copy.
                cards[i].config.faceDown = false;
            }
            cfgs.Add(cards[i].config);
        }
        for (int i = 0; i < extraCards.Count; i++)
        {
            cfgs.Add(extraCards[i].config);
        }
        save.SaveRoomConfigs(cfgs);

    }

    /// <summary>
    /// Cancels a running power if there is one. The card filter fades out either way.
    /// </summary>
    public void ForceEndPower()
    {
        if (powerOnUse != null)
        {
            powerOnUse.CancelPower();
        }

        EnableCardFilter(false);
    }

    void Update()
    {
        // The timers keep going below zero. Readers only test whether they are positive.
        _CardAnimTimer -= Time.deltaTime;
        _CardMovementTimer -= Time.deltaTime;
        // Cheat keys work only in cheatMode: U steps through Cheat, Y and R call the power
        // manager's cheats, G marks the analytic as cheating and adds a glyph key, L adds upgrade
        // cards.
        if (scr_DevManager.Instance.cheatMode)
        {
            if (Input.GetKeyDown(KeyCode.U))
            {
                Cheat();
            }
            if (Input.GetKeyDown(KeyCode.Y))
            {
                scr_CardPowerManager.instance.Cheat();
            }
            if (Input.GetKeyDown(KeyCode.R))
            {
                scr_CardPowerManager.instance.CheatRandom();
            }
            if (Input.GetKeyDown(KeyCode.G))
            {
                scr_Analytic.Instance.SetIsCheating();
                scr_GOList.Instance.GetCurrentAvatarScript().AddGlyphKey();
            }

            if (Input.GetKeyDown(KeyCode.L))
            {
                CheatL();
            }
        }
    }

    /// <summary>
    /// Adds four gold all-type upgrade cards through AddExtraCheatedUpgrade.
    /// </summary>
    public void CheatL()
    {
        AddExtraCheatedUpgrade();
        AddExtraCheatedUpgrade();
        AddExtraCheatedUpgrade();
        AddExtraCheatedUpgrade();
    }

    void OnEnable()
	{
        // Run as a coroutine because the code has to wait frames, which OnEnable itself cannot do.
        StartCoroutine(OnEnableCo());
	}

    private System.Collections.IEnumerator OnEnableCo()
    {
        // Waits one frame, then for any card translation to finish, before marking entry over and
        // telling the power manager the player is back at the table.
        yield return null;
        while (scr_PanelManager.Instance.onCardTranslation)
        {
            yield return null;
        }
        enteringCard = false;
        scr_CardPowerManager.instance.ConfigureReturnedToTable();

        // With resetCarpet set, both carpets are hidden at once. Otherwise an active carpet is
        // hidden through HideTapis and the deck's carpet is hidden at once.
        if(resetCarpet)
        {
            cardCarpet.ForceHide();
            extraCardDeck.ForceHideCarpet();
            resetCarpet = false;
        }
        else if (cardCarpet.carpetActive)
        {
            StartCoroutine(cardCarpet.HideTapis());
            extraCardDeck.ForceHideCarpet();
        }
    }

    private bool haveCheated = false;

    /// <summary>
    /// True only when the unlock animation timer has run out, no zoom is running, no power is
    /// waiting for a target, the carpet is idle and the table is built.
    /// </summary>
    public bool CardEnterable()
    {
        return !(_CardAnimTimer > 0) && !enteringCard && !_WaitingForCardChoice && !cardCarpet.busy && arrayBuilt;
    }

    /// <summary>
    /// Searches main cards first, then extra cards, and resets only the first card with the id. The
    /// blocking card is not searched, and a missing id only logs an error.
    /// </summary>
    public void ResetCard(int roomID)
    {
        for(int i = 0 ; i < cards.Count; i++)
        {
            if(cards[i].config.roomID == roomID)
            {
                cards[i].ResetCard();
                return;
            }
        }
        for (int i = 0; i < extraCards.Count; i++)
        {
            if (extraCards[i].config.roomID == roomID)
            {
                extraCards[i].ResetCard();
                return;
            }
        }
        Debug.LogError("ERROR 6 : Reset Card : " + roomID + " not found");
    }

    public void CheatAllCardTranslucent()
    {
        for (int i = 0; i < cards.Count; i++)
        {
            cards[i].ForceTranslucent();
        }
    }


    /// <summary>
    /// Only cards still hiding something count: face down and not translucent, an unrevealed trap,
    /// or an unrevealed glyph key. j counts only those, so starts are evenly spaced; with delay 0.1
    /// three matches start at 0, 0.1 and 0.2 s.
    /// </summary>
    public void ForceAllCardTranslucent(float delay)
    {
        int j = 0;
        for (int i = 0; i < cards.Count; i++)
        {
            if ((cards[i].config.faceDown && !cards[i].IsTranlucent()) || cards[i].config.isTrap && !cards[i].trapRevealed
                || cards[i].config.containGlyphKey && !cards[i].glyphKeyRevealed)
            {
                StartCoroutine(ForceTranslucentIn(cards[i], j * delay));
                j++;
            }
        }
    }

    /// <summary>
    /// After the delay it plays the reveal sound, shows the see-through FX for 1 s, resets the card
    /// and then makes it translucent.
    /// </summary>
    IEnumerator ForceTranslucentIn(scr_Card card, float delay)
    {
        yield return new WaitForSeconds(delay);
        LoF_AudioUtilities.PlaySFX(LoF_AudioManager.Instance.uiSFX.cardPowerReveal);
        card.ActiveFxFor(1f, card.seeThroughFX);
        card.ResetCard();
        card.StartChangedFX(true, 1f);
        card.ForceTranslucent();
    }

    public void AddCardTranslucent(int id)
    {
        // May be called before BuildCardArray has created the list; it then does nothing. Only the
        // first card with the id is marked.
        if(cards == null)
        {
            return;
        }
        for (int i = 0; i < cards.Count; i++)
        {
            if (cards[i].config.roomID == id)
            {
                cards[i].SetCanBeTranslucent(true);
                break;
            }
        }
    }

	//Card filter
	public void displayInfo(string text, float time = 0)
	{
        // A positive time schedules StopDisplayInfo by name through Invoke. With time 0 the text
        // stays until StopDisplayInfo runs, for example from EndPower.
        infoLabel.gameObject.SetActive(true);
		infoLabel.text = text;
		if(time > 0)
		{
            Invoke("StopDisplayInfo", time);
		}
	}

    
	public void StopDisplayInfo()
	{
        infoLabel.gameObject.SetActive(false);
		infoLabel.text = string.Empty;
	}

    /// <summary>
    /// The running fade, kept so a new EnableCardFilter call stops it before starting another. It
    /// is started on the GameManager, so disabling this table does not stop it.
    /// </summary>
    Coroutine _fadeCardFilterCo;
    public void EnableCardFilter(bool enable)
	{

        if (_fadeCardFilterCo != null)
        {
            scr_GameManager.Instance.StopCoroutine(_fadeCardFilterCo);
        }

        // The filter's BoxCollider, if it has one, is switched with the fade: on when showing, off
        // when hiding.
        BoxCollider collider = cardFilter ? cardFilter.GetComponent<BoxCollider>() : null;

		if(enable)
        {
            _fadeCardFilterCo = scr_GameManager.Instance.StartCoroutine(FadeCardFilter(1));

            if (collider)
            {
                collider.enabled = true;
            }
        }
        else
        {
            _fadeCardFilterCo = scr_GameManager.Instance.StartCoroutine(FadeCardFilter(0));
         
            if (collider)
            {
                collider.enabled = false;
            }     
        }
    }

    /// <summary>
    /// Fades cardFilter's alpha to target in unscaled time, so it also runs while the game is
    /// paused.
    /// </summary>
    private IEnumerator FadeCardFilter(float target)
    {
        if (!cardFilter)
        {
            yield break;
        }
        float startingPoint = cardFilter.alpha;
        // t reaches 1 after 0.33 / |target - start| seconds: a full 0-to-1 fade takes 0.33 s, one
        // from 0.5 takes about 0.66 s. A zero distance skips the loop.
        float step = Mathf.Abs(target - startingPoint) / .33f;
        float t = 0;
        // Lerp clamps t at 1, so alpha ends exactly at target and the loop exits. It also exits if
        // the panel is destroyed mid-fade.
        while (cardFilter && cardFilter.alpha != target)
        {
            cardFilter.alpha = Mathf.Lerp(startingPoint, target, t);
            yield return null;
            t += Time.unscaledDeltaTime * step;
        }
    }

	//Blocking card
	public void AddBlockingCombatCard()
    {
        // Only one blocking card exists at a time: the old one's room is deleted and its
        // GameObject destroyed first.
        if (blockingCard != null)
        {
            scr_GOList.Instance.DeleteRoom(blockingCard.config.roomID);
            Destroy(blockingCard.gameObject);
        }

        // The blocking card uses roomID -1, a combat type from Random.Range(0, 3) (0 to 2) and
        // room 0's old color type.
        scr_RoomConfig roomConfig = new scr_RoomConfig(-1);
        roomConfig.roomType = LoF.roomTypeEnum.Combat;
        roomConfig.reward = LoF.rewardType.None;
        roomConfig.combat = (LoF.combatType)UnityEngine.Random.Range(0, 3);
        roomConfig.SetColorType(FindCard(0).config.oldColorType);
        blockingCard = CreateCardAndRoom(roomConfig, exitBlockerEmplacement.transform, Vector3.zero);
        blockingCard.isBlockingExit = true;
        // CreateCard put the card at extraCardList's position. Reparenting and a zero local
        // position snap it onto the emplacement.
        blockingCard.tr.parent = exitBlockerEmplacement.transform;
        blockingCard.tr.localPosition = Vector3.zero;
        // Unlocked at once only when no main card holds the boss rune.
        if (!FindBossRuneCard())
        {
            blockingCard.Unlock();
        }

    }


    //Power
    public bool CheckActivatingPowerup(scr_Card card)
	{
		// False means no power is waiting, so the caller handles the click as usual. True means
		// the click was taken, even when the card is not a valid target and nothing is forwarded.
		if (!_WaitingForCardChoice) 
		{
			return false;
		}
        if(!card.isPowerTargetable)
        {
            return true;
        }
		
        powerOnUse.CardSelected(card);
        
        return true;
	}


	/// <summary>
	/// Undoes HighlightCards: clears the power and the wait flag, hides the info text and
	/// highlights, fades the filter out, and turns the deck and NextMissions colliders back on.
	/// </summary>
	public void EndPower()
	{
        powerOnUse = null;
		
        _WaitingForCardChoice = false;
		StopDisplayInfo();
		for (int i = 0; i < cards.Count; i++)
		{
			cards[i].Highlight(false);
		}
        EnableCardFilter(false);
        extraCardDeck.GetComponent<Collider>().enabled = true;
        UIPanel panel = scr_PanelManager.Instance.GetPanel("NextMissions");
        if(panel != null)
        {

            panel.GetComponent<scr_Panel_NextMissions>().mainButton.GetComponent<Collider>().enabled = true;
        }



    }


    public void StopHighlights()
    {
        for (int i = 0; i < cards.Count; i++)
        {
            cards[i].Highlight(false);
        }
    }

    /// <summary>
    /// Highlights every main card the current power accepts and returns whether there is at least
    /// one. _WaitingForCardChoice is set even when none qualify and stays set until EndPower.
    /// </summary>
    public bool HighlightCards()
    {
        if(powerOnUse == null)
        {
            return false;
        }

        _WaitingForCardChoice = true;


        bool selectable = false;

        for (int i = 0; i < cards.Count; i++)
        {
            if(powerOnUse.TestCardValidity(cards[i]))
            {
                cards[i].Highlight(true);
                selectable = true;
            }
        }

        // The filter is shown and the deck and NextMissions button are made unclickable only when
        // a target exists.
        if (selectable)
        {
			EnableCardFilter(true);
            extraCardDeck.GetComponent<Collider>().enabled = false;

            UIPanel panel = scr_PanelManager.Instance.GetPanel("NextMissions");
            if(panel != null)
            {
                panel.GetComponent<scr_Panel_NextMissions>().mainButton.GetComponent<Collider>().enabled = false;
            }
        }

        return selectable;
    }

    /// <summary>
    /// Clears every critical flag, then marks a chain from the boss-rune card back to an open card.
    /// With no boss card nothing is marked.
    /// </summary>
    public void SetCriticalCards()
    {
        scr_Card bossCard = FindBossRuneCard();
        for(int i = 0; i < cards.Count; i++)
        {
            cards[i].critical = false;
        }
        if(!bossCard)
        {
            return;
        }
        SetCritical(bossCard);
    }

    /// <summary>
    /// A card must exist and be neither locked nor hidden to be on the critical chain. FindCard
    /// returns null for ids with no card, so the null test matters.
    /// </summary>
    bool CanBeCritical(scr_Card card)
    {
        return (card && !card.config.locked && !card.config.hidden);
    }


    /// <summary>
    /// Recursive. A card is critical if it is face up, is room 0, or has a parent in the row above
    /// that is critical; only the first parent branch that succeeds is marked.
    /// </summary>
    bool SetCritical( scr_Card card)
    {
        if(! CanBeCritical(card))
        {
            return false;
        }
        if(card.config.faceUp)
        {
            card.critical = true;
            return true;
        }
        if(card.config.roomID == 0)
        {
            card.critical = true;
            return true;
        }
        // Ids form a triangle: row r holds ids r(r-1)/2 to r(r+1)/2 - 1. For id 4 (row 3) the
        // parents are 1 and 2. For id 3 the left candidate, 0, is in row 1 and is skipped by the
        // row check below.
        int row = GetRow(card.config.roomID);
        int left = card.config.roomID - row;
        int right = card.config.roomID - row + 1;

        List<int> unlockedCards = new List<int>() { left };

        // The right parent goes before or after the left at random, so the order the two branches
        // are tried varies between calls.
        unlockedCards.Insert(Random.value > .5f ? 1 :0, right);

        while(unlockedCards.Count > 0)
        {
            if(GetRow(unlockedCards[0]) == row - 1)
            {
                if(SetCritical(FindCard(unlockedCards[0])))
                {
                    card.critical = true;
                    return true;
                }
            }
            unlockedCards.RemoveAt(0);
        }
        return false;

    }

    //Boss rune
    public void ShowBossRune()
    {
        // Does nothing when no main card holds the boss rune. Otherwise it forces the rune to show
        // and refreshes the card with the change FX.
        scr_Card card = FindBossRuneCard();
		
        if (!card)
        {
            return;
        }

        card.overrideShowBossRune = true;
        card.ResetCard();
        card.StartChangedFX(true);
    }




	public bool ShowExtraCards(bool show)
	{


        // Returns false and changes nothing while a zoom, slide, power choice or carpet animation
        // is running. Showing also fails when there are no extra cards; hiding is still allowed.
        if (enteringCard)
            return false;

        if (_CardMovementTimer > 0)
            return false;

        if (extraCards.Count == 0 && show)
            return false;

        if (_WaitingForCardChoice)
            return false;
        if (cardCarpet.busy)
        {
            return false;
        }

        _ExtraCardsShown = show;
        cardCarpet.Show(show);
        

        return true;
	}

    
	public void BringInExtraCards(int from, int to, bool fromTheRight)
	{
        // Both indices are clamped to the last extra card. Adding inc to to makes the range
        // inclusive: from 0 to 2 visits 0, 1, 2, and from 3 to 1 visits 3, 2, 1.
        to = Mathf.Min(extraCards.Count - 1, to);
        from = Mathf.Min(extraCards.Count - 1, from);

        int inc = from > to ? -1 : 1;
        to += inc;

        int j = 0;
        for (int i = from; i != to; i += inc)
        {

            iTween.Stop(extraCards[i].gameObject);
            // ResetPos puts the card at its resting spot, which is read as the tween's destination
            // before the card is moved off-screen.
            extraCards[i].ResetPos();
            Vector3 origin = extraCards[i].tr.position;
		
		    // Keeps each card's offset from the carpet's center (between cardPos[1] and
		    // cardPos[2]), so the row slides in as a group and keeps its spacing.
		    Vector3 offset = extraCards[i].tr.position - (cardCarpet.cardPos[1].position + cardCarpet.cardPos[2].position) / 2;
           
            extraCards[i].tr.position = (fromTheRight ? slidingExtraCardRightPos : slidingExtraCardLeftPos).transform.position + offset;
            // Each card starts 0.08 s after the previous one. The movement timer uses 0.75 of the
            // travel time, so the carpet opens up again slightly before the slide ends.
            StartCoroutine(StartExtraCardsTween(extraCards[i].gameObject, origin, cardMovementTime, j * 0.08f));
            _CardMovementTimer = cardMovementTime * 0.75f;
            j++;
        }
    }

    /// <summary>
    /// Same inclusive, clamped range walk as BringInExtraCards. Each card tweens to the chosen
    /// slide position, starting putAwayDelay plus 0.08 s per card.
    /// </summary>
    public void PutAwayExtraCards(int from, int to, bool toTheRight)
    {
        to = Mathf.Min(extraCards.Count - 1, to);
        from = Mathf.Min(extraCards.Count - 1, from);

        int inc = from > to ? -1 : 1;
        to += inc;
        int j = 0;
        for (int i = from; i != to; i += inc)
        {
            Vector3 displacement = (toTheRight ? slidingExtraCardRightPos : slidingExtraCardLeftPos).transform.position;

            StartCoroutine(StartExtraCardsTween(extraCards[i].gameObject, displacement, cardMovementTime, putAwayDelay + j * 0.08f));
            _CardMovementTimer = cardMovementTime;
            j++;
        }
    }


    /// <summary>
    /// After the delay, any running tween on the card is stopped and an easeOutBack move starts. On
    /// completion iTween calls Unlock on the card's GameObject.
    /// </summary>
    IEnumerator StartExtraCardsTween(GameObject card, Vector3 destination, float time, float delay = 0)
    {
        yield return new WaitForSeconds(delay);

        iTween.Stop(card);

        Hashtable tweenArgs = new Hashtable();

        tweenArgs.Add("ease", iTween.EaseType.easeOutBack);
        tweenArgs.Add("time", time);
        tweenArgs.Add("position", destination);
        tweenArgs.Add("onCompleteTarget", card);
        tweenArgs.Add("onComplete", "Unlock");

        iTween.MoveTo(card, tweenArgs);
    }

    /// <summary>
    /// Snaps every extra card back to its resting position at once, with no tween.
    /// </summary>
    public void ForcePutAwayExtraCards()
    {
        for (int i = 0; i < extraCards.Count; i++)
        {
            extraCards[i].ResetPos();
        }
    }
    /// <summary>
    /// Re-enters AddExtraCard with no delay, keeping the waitAfterGlyphCard flag so the three-card
    /// check still applies.
    /// </summary>
    System.Collections.IEnumerator AddExtraCardCo(LoF.extraCardType roomType, bool isGold, bool showFx, float delay, bool waitAfterGlyphCard)
    {
        yield return new WaitForSeconds(delay);

        bool canWait = waitAfterGlyphCard;
        AddExtraCard(roomType, isGold, showFx, 0, canWait);
    }
    public void AddExtraCard(LoF.extraCardType roomType, bool isGold = false, bool showFx = true, float delay = 0, bool waitAfterGlyphCard = false)
    {
        // A positive delay defers the whole call through AddExtraCardCo.
        if (delay > 0)
	    {
            StartCoroutine(AddExtraCardCo(roomType, isGold, showFx, delay, waitAfterGlyphCard));
            return;
	    }
        // With waitAfterGlyphCard, the call retries every 0.5 s until at least three extra cards
        // (the starting glyph cards) exist, so this card comes after them.
        if (waitAfterGlyphCard && extraCards.Count < 3)
        {
            StartCoroutine(AddExtraCardCo(roomType, isGold, showFx, 0.5f, waitAfterGlyphCard));
            return;
        }
        // Glyph cards skip the deck-changed animation and sound. Other types play them. showFx
        // adds the interest animation either way.
        if (roomType != LoF.extraCardType.Glyph)
        {
           
            extraCardDeck.DeckShowChanged();
            LoF_AudioUtilities.PlaySFX(LoF_AudioManager.Instance.uiSFX.cardNewPowerAppear);
        }
        if (showFx)
        {
            extraCardDeck.DeckShowInterest();
        }
        

        // Example: with three extra cards the new one gets roomID 1003, and its room is built at z
        // = 150 * 4 = 600.
        scr_RoomConfig roomConfig = new scr_RoomConfig(1000 + extraCards.Count);
		roomConfig.SetColorType(LoF.colorType.Gold);
        switch (roomType)
        {
            case LoF.extraCardType.Glyph:
                SetupGlyphRoom(roomConfig, isGold);
                break;
            case LoF.extraCardType.Mystery:
                SetupMysteryRoom(roomConfig);
                break;
            case LoF.extraCardType.Sacrificial:
                SetupSacrificialRoom(roomConfig);
                break;
            case LoF.extraCardType.Upgrade:
                SetupUpgradeRoom(roomConfig);
                break;
            case LoF.extraCardType.FreeUpgrade:
                SetupUpgradeRoom(roomConfig, true);
                break;
            case LoF.extraCardType.Resource:
                SetupResourceRoom(roomConfig);
                break;
            // Unsupported types return before any card or room is made, though the deck FX above
            // have already played.
            default:
                Debug.LogWarning("Type of extra card not supported : " + roomType);
                return;
        }


        scr_Card extraCard = CreateCardAndRoom(roomConfig, extraCardList.transform, new Vector3(0, 0, 150 * (extraCards.Count + 1)));
        extraCards.Add(extraCard);
        extraCard.tr.position = slidingExtraCardLeftPos.transform.position;
    }

    /// <summary>
    /// Cheat-only gold upgrade card covering all upgrade types. It sets isGold directly instead of
    /// going through the gold card manager.
    /// </summary>
    public void AddExtraCheatedUpgrade()
    {
        extraCardDeck.DeckShowChanged();
        extraCardDeck.DeckShowInterest();
        LoF_AudioUtilities.PlaySFX(LoF_AudioManager.Instance.uiSFX.cardNewPowerAppear);

        scr_RoomConfig roomConfig = new scr_RoomConfig(1000 + extraCards.Count);

        roomConfig.SetColorType(LoF.colorType.Gold);
        SetupUpgradeRoom(roomConfig, false);
        roomConfig.upgrade = LoF.upgradeType.All;
        roomConfig.isGold = true;

        scr_Card extraCard = CreateCardAndRoom(roomConfig, extraCardList.transform, new Vector3(0, 0, 150 * (extraCards.Count + 1)));
        extraCards.Add(extraCard);
        extraCard.tr.position = slidingExtraCardLeftPos.transform.position;
    }
    

    /// <summary>
    /// Counts glyph cards made over this table's life. The first is a plain glyph, the second an
    /// upgrade glyph, the third a health glyph, and any later ones plain again.
    /// </summary>
    int _GlyphCardsMade;

    void SetupGlyphRoom(scr_RoomConfig cfg, bool isGold = false)
    {

        // Glyph cards start locked.
        cfg.locked = true;

        cfg.roomType = LoF.roomTypeEnum.Glyph;
        switch (_GlyphCardsMade)
        {
            case 1:
                cfg.special = LoF.specialRoom.Glyph_Upgrade;

                cfg.containUpgrade = true;
                cfg.upgrade = (LoF.upgradeType)scr_RoomConfig.ChooseUpgradeCardType(-1);

                if (scr_GameManager.Instance.buildType == LoF.buildTypeEnum.Demo)
                {
                    cfg.upgrade = LoF.upgradeType.All;
                }

                break;
            case 2:
                cfg.special = LoF.specialRoom.Glyph_Health;
                break;
            default:
                cfg.special = LoF.specialRoom.Glyph;
                break;
        }
        // Gold mods are applied after the special type is chosen, so they act on the finished
        // config.
        if (isGold)
        {
            scr_GoldCardManager.Instance.ApplyGlyphMods(cfg);
        }

		_GlyphCardsMade++;
    }

    void SetupSacrificialRoom(scr_RoomConfig cfg)
    {
        cfg.roomType = LoF.roomTypeEnum.Sacrificial;
        cfg.special = LoF.specialRoom.Sacrificial;
        cfg.containShop = true;
    }

    /// <summary>
    /// Builds an upgrade room with a chosen upgrade type. With isGold the gold card manager then
    /// applies its upgrade mods.
    /// </summary>
    void SetupUpgradeRoom(scr_RoomConfig cfg, bool isGold = false)
    {
        cfg.roomType = LoF.roomTypeEnum.Upgrade;
        cfg.special = LoF.specialRoom.Upgrade;
        cfg.containUpgrade = true;
        cfg.upgrade = (LoF.upgradeType)scr_RoomConfig.ChooseUpgradeCardType(-1);
        if (isGold)
        {
            scr_GoldCardManager.Instance.ApplyUpgradeMods(cfg);
        }
    }

    void SetupResourceRoom(scr_RoomConfig cfg)
    {
        cfg.roomType = LoF.roomTypeEnum.Ressource;
        cfg.special = LoF.specialRoom.Ressource;
        cfg.upgrade = (LoF.upgradeType)scr_RoomConfig.ChooseUpgradeCardType(-1);
    }

    void SetupMysteryRoom(scr_RoomConfig cfg)
    {
        cfg.ConfigureMystery(true, -1);
    }


    /// <summary>
    /// Walks cards backward, so cards flagged toFaceUp are queued in ascending roomID order,
    /// starting with room 0.
    /// </summary>
    void LoadUnlocked()
    {
        for (int i = cards.Count -1; i >= 0; i--)
        {
            if ( cards[i].config.toFaceUp )
            {
                cardsToUnlock.Add(cards[i]);
            }
        }
    }


    /// <summary>
    /// Cards flip delayBetweenCardTurn apart in queue order. The list can be cleared at once
    /// because each coroutine holds its own card reference.
    /// </summary>
    public void UnlockCards(bool forced = false)
    {
        for(int i = 0; i< cardsToUnlock.Count; i++)
        {
            StartCoroutine(UnlockCard(cardsToUnlock[i], i * delayBetweenCardTurn, forced));


        }
        cardsToUnlock.Clear();
    }

    /// <summary>
    /// Only a face-down main card with the id is queued, and the search stops at the first id
    /// match. Destroyed entries are skipped. The blocking card is queued too when its id matches.
    /// </summary>
    public void AddCardToUnlock(int id)
    {
        for (int i = 0; i < cards.Count; i++)
        {
            if (!cards[i])
            {
                continue;
            }
            if (cards[i].config.roomID == id)
            {
                if (cards[i].config.faceDown)
                {
                    cardsToUnlock.Add(cards[i]);
                }
                break;
            }
        }
        if (blockingCard && blockingCard.config.roomID == id)
        {
            cardsToUnlock.Add(blockingCard);
        }
    }

    /// <summary>
    /// Incremented by every UnlockCard coroutine once the card translation is over.
    /// </summary>
    public int cardsYetUnlocked { get; set; }

    /// <summary>
    /// Unlocks the card with no delay and the forced flag set. The returned Coroutine lets the
    /// caller yield until it ends.
    /// </summary>
    public Coroutine ForceUnlockSpecificCard(scr_Card card)
    {
        return StartCoroutine(UnlockCard(card, 0, true));
    }

    /// <summary>
    /// Waits one frame and for any card translation to end, then for the delay. It restarts the
    /// animation timer so CardEnterable stays false while the flip plays.
    /// </summary>
    protected IEnumerator UnlockCard(scr_Card card, float delay, bool forced = false)
    {
        yield return null;
        while (scr_PanelManager.Instance.onCardTranslation)
        {
            yield return null;
        }
        cardsYetUnlocked++;
		yield return new WaitForSeconds (delay);
        _CardAnimTimer = cardAnimTime;
        card.Unlock(forced);
    }

    /// <summary>
    /// The card last zoomed into. ZoomOutCardCo reads it, so it must run after ZoomOnCardCo.
    /// </summary>
    scr_Card _ZoomedCard;
    public void StartZoomOnCard(scr_Card card)
    {
        StartCoroutine(ZoomOnCardCo(card));
    }

    /// <summary>
    /// Moves the whole table so the chosen card flies to the camera, then hides the table.
    /// </summary>
    IEnumerator ZoomOnCardCo(scr_Card card)
    {
        _ZoomedCard = card;
        card.DisplayIcons(false);

        // Five frames pass before any positions are read.
        yield return null;
        yield return null;
        yield return null;
        yield return null;
        yield return null;

        Transform camTr = scr_GOList.Instance.uiCamera3d.transform;
        // Multiplying -forward by negative factors places the waypoints 1.6, 0.9 and 0.05 units in
        // front of the camera.
        Vector3 beyondCamOffset = -camTr.forward;
        Vector3 secondPos = camTr.position + beyondCamOffset * -1.6f;
        Vector3 thirdPos = camTr.position + beyondCamOffset * -0.9f;
        Vector3 finalPos = camTr.position + beyondCamOffset * -0.05f;
        Vector3 startPos = card.tr.position;

        // Waits out a pause, since the timing below uses scaled Time.time.
        while (Time.timeScale == 0)
        {
            yield return null;
        }
        widescreenManager.ForceExit();
        
        // The table moves rather than the card. This offset keeps the card itself on the path.
        Vector3 offset = transform.position - card.tr.position;

        float startTime = Time.time;
        // The first 70% of enteringCardTime is a quadratic Bezier from the card through secondPos
        // to thirdPos. With 1.25 s that is 0.875 s, leaving 0.375 s for the straight run to
        // finalPos.
        float reverseRatio = 1 / (enteringCardTime * 0.7f);
		while(startTime + enteringCardTime * 0.7f > Time.time)
		{
            float t = (Time.time - startTime) * reverseRatio;
			if(t > 1)
			{
				t = 1;
			}
            float tt = t * t;
            float u = 1.0f - t;
            float uu = u * u;

			Vector3 p = uu * startPos;
            p += 2 * u * t * secondPos;
            p += tt * thirdPos;

			transform.position = p + offset;
            yield return null;
		}
        startTime = Time.time;


        reverseRatio = 1 / (enteringCardTime * 0.3f);

        while (startTime + enteringCardTime * 0.3f > Time.time)
        {
            yield return null;
            float t = (Time.time - startTime) * reverseRatio;

            Vector3 p = Vector3.Lerp(thirdPos, finalPos, t);
            transform.position = p + offset;
        }
        enteringCard = false;
		scr_PanelManager.Instance.HideTable();
	}

	/// <summary>
	/// Reverse of ZoomOnCardCo for _ZoomedCard: a straight run away from the camera, then a Bezier
	/// back to the card's place on the table. enteringCard stays true throughout, so CardEnterable
	/// is false.
	/// </summary>
	public IEnumerator ZoomOutCardCo()
    {
        scr_Card card = _ZoomedCard;
		card.DisplayIcons(false);
		card.SetDepthCutter();
		enteringCard = true;
		card.CanDropDown = false;
        card.StartCoroutine(card.CardDropDown(0.15f));

        Transform camTr = scr_GOList.Instance.uiCamera3d.transform;
        Vector3 beyondCamOffset = -camTr.forward;

        // The table is reset to its local origin first, so card.tr.position read below is the
        // card's resting position, used as the endpoint.
        transform.localPosition = Vector3.zero;
        Vector3 startPos = camTr.position + beyondCamOffset * -0.15f;
        Vector3 secondPos = camTr.position + beyondCamOffset * -0.9f;
        Vector3 thirdPos = camTr.position + beyondCamOffset * -1.6f;
        Vector3 finalPos = card.tr.position;


		Vector3 offset = transform.position - card.tr.position;
		transform.position = startPos + offset;

        while (Time.timeScale == 0)
        {
            yield return null;
        }

		float startTime = Time.time;
        // With exitingCardTime 0.625, the straight run takes about 0.19 s and the curve about 0.44
        // s.
        float reverseRatio = 1 / (exitingCardTime * 0.3f);
		while(startTime + exitingCardTime * 0.3f > Time.time)
		{
            yield return null;
			float t = (Time.time - startTime) * reverseRatio;

			Vector3 p = Vector3.Lerp(startPos, secondPos, t);
			transform.position = p + offset;
		}
		startTime = Time.time;


        reverseRatio = 1 / (exitingCardTime * 0.7f);

        while (startTime + exitingCardTime * 0.7f > Time.time)
        {
            float t = (Time.time - startTime) * reverseRatio;
            if (t > 1)
			{
				t = 1;
			}
            float tt = t * t;
            float u = 1.0f - t;
            float uu = u * u;

            Vector3 p = uu * secondPos;
            p += 2 * u * t * thirdPos;
            p += tt * finalPos;

            transform.position = p + offset;
            yield return null;
		}
        enteringCard = false;
        // Clearing onCardTranslation releases UnlockCard and OnEnableCo, which wait on it.
        scr_PanelManager.Instance.onCardTranslation = false;
        card.ResetCardTextures();
        card.notEmptyGrayPlane.SetActive(true);
        card.CanDropDown = true;
        scr_PanelManager.Instance.GetPanelLevel().ActivateLevelName(true);
    }


    public void Cheat()
    {
        // Each call moves one stage: first all main cards go translucent, second every face-down
        // card is revealed and flipped, and from then on locks are broken on the visible list.
        if (!scr_DevManager.Instance.cheatMode) {
            return;
        }
        scr_Analytic.Instance.SetIsCheating();
        switch (_CheatIndex)
        {
            case 0:
                CheatAllCardTranslucent();
                break;
            case 1:
                // Same reveal as the demo start: ids up to cards.Count + 9 are queued and the
                // stagger is capped at five turn delays in total.
                for (int i = 0; i < cards.Count + 10; i++)
                {
                    AddCardToUnlock(i);
                }

                for (int i = 0; i < cardsToUnlock.Count; i++)
                {
                    float delay = (cardsToUnlock.Count > 5) ? ((delayBetweenCardTurn * 5) / cardsToUnlock.Count) : delayBetweenCardTurn;
                    cardsToUnlock[i].config.hidden = false;
                    cardsToUnlock[i].ProcessHidden();
                    StartCoroutine(UnlockCard(cardsToUnlock[i], i * delay, false));
                }

                cardsToUnlock.Clear(); 
                break;
            default:
                if (_ExtraCardsShown)
                {
                    StartCoroutine(BreakLock(extraCards));
                }
                else
                {
                    StartCoroutine(BreakLock(cards));
                }
                break;
        }



        _CheatIndex++;
    }

    /// <summary>
    /// Removes locks one by one, 0.25 s apart. Unlocked cards are skipped with no wait.
    /// </summary>
    IEnumerator BreakLock(List<scr_Card> cardList)
    {
        for(int i = 0; i< cardList.Count; i++)
        {
            if (!cardList[i].config.locked)
                continue;
            cardList[i].RemoveLock();
            yield return new WaitForSeconds(.25f);
        }
    }

    /// <summary>
    /// Returns the first card whose config matches, trying main cards before extra cards. The
    /// blocking card is not searched, and null means no match.
    /// </summary>
    public scr_Card FindCard(System.Predicate<scr_RoomConfig> condition)
    {
        for (int i = 0; i < cards.Count; i++)
        {
            if (condition(cards[i].config))
            {
                return cards[i];
            }
        }
        for (int i = 0; i < extraCards.Count; i++)
        {
            if (condition(extraCards[i].config))
            {
                return extraCards[i];
            }
        }
        return null;
    }

    /// <summary>
    /// First main card holding the boss rune, or null.
    /// </summary>
    public scr_Card FindBossRuneCard()
    {
        for (int i = 0; i < cards.Count; i++)
        {
            if (cards[i].config.containBossRune)
            {
                return cards[i];
            }
        }
        return null;
    }

    /// <summary>
    /// First main card that is a trap, or null.
    /// </summary>
    public scr_Card FindTrapCard()
    {
        for (int i = 0; i < cards.Count; i++)
        {
            if (cards[i].config.isTrap)
            {
                return cards[i];
            }
        }
        return null;
    }

    /// <summary>
    /// Main cards only. Extra cards and the blocking card are never returned.
    /// </summary>
    public scr_Card FindCard(int id)
    {
        for (int i = 0; i < cards.Count; i++)
        {
            if (cards[i].config.roomID == id)
            {
                return cards[i];
            }
        }
        return null;
    }

    /// <summary>
    /// Smallest i with id &lt; i(i+1)/2, which is the id's row in the triangle: id 0 gives 1, ids 1
    /// and 2 give 2, id 4 gives 3. Negative ids give 1.
    /// </summary>
    int GetRow(int id)
	{
        int i = 1;
        while(true)
        {
            if(id < i * (i + 1)/2)
            {
                return i;
            }
            i++;
        }
    }

    public scr_Card CreateCard(scr_RoomConfig cfg, Transform parent)
    {

        // Always spawned at extraCardList's position whatever the parent, so callers set the final
        // position themselves.
        GameObject cardGO = Instantiate(emptyCard, extraCardList.transform.position, Quaternion.identity) as GameObject;

        cardGO.transform.parent = parent;

        scr_Card card = cardGO.GetComponent<scr_Card>();

        card.Init(cfg);

        return card;

    }

    public scr_Card CreateCardAndRoom(scr_RoomConfig cfg, Transform parent, Vector3 pos)
    {
        // The room is generated from the same config before the card, so both share one roomID.
        CreateRoom(cfg, pos);
        return CreateCard(cfg, parent);
    }

    public void CreateRoom(scr_RoomConfig cfg, Vector3 pos)
    {
        scr_RoomGenerator roomGenerator = new scr_RoomGenerator();
        roomGenerator.CreateRoom(cfg, pos);
    }

    public void ReplaceRoom(scr_RoomConfig cfg)
    {
        // The new room takes the old room's position. The old room is deleted before the new one
        // is generated.
        GameObject go = scr_GOList.Instance.GetRoom(cfg.roomID);
        Vector3 pos = go.transform.position;
        scr_GOList.Instance.DeleteRoom(go);

        scr_RoomGenerator roomGenerator = new scr_RoomGenerator();
        roomGenerator.CreateRoom(cfg, pos);
    }
}
