/*
 * Runs the talent-tree screen: a 3D figure with a main menu of three skill trees (passive, basic
 * attack, mobility) and a relic view, opened from pause, from an altar room, from a skill loot or
 * from the relic HUD button. Each ComeFrom… entry sets origin flags on shopPanel_Params or
 * relicPanel_Params and calls Init, which reloads relic data and runs Reset; it then either waits
 * for a tree click or jumps straight into a section. A section visit runs a GoTo… coroutine that
 * locks the tree, starts tweens by sending OnClick to tween-player objects, and waits on
 * _TweenChakraInMotion, which TweenChakraFinished clears. Choosing a skill point fills the shop
 * panel through DisplayThisPowerInShop; BuyThisPower pays, and DoBuy unlocks children, adjusts
 * tiers, plays the energy line, saves the room and closes through CloseConfirmation. Leaving goes
 * through BackToPauseCo, BackToGameCo, ExitByAltar or CloseConfirmation, and each of these deletes
 * the TalentTree panel.
 */
using System.Collections;
using System.Collections.Generic;
using System.Text;
using LoF;
using UnityEngine;
using Debug = UnityEngine.Debug;

/// <summary>
/// One instance per opened TalentTree panel. Its state lives in the serialized parameter groups
/// below plus a few private flags, and most methods read talentMan_Params.displayedSection to know
/// which of FullTree, Passive, Basicattack, Mobility or Relic is on screen.
/// </summary>
public class scr_TalentTree : MonoBehaviour
{
    /// <summary>
    /// Carries displayedSection, the current view. The GoTo… methods set it, Reset and
    /// ClickOnBackButton return it to FullTree, and SetSkillPointCollider, PlayShuffleFXCo and
    /// LootUnlock branch on it. Awake fills in the figure's Animator; Reset reads the stored
    /// original position, rotation and scale from here.
    /// </summary>
    public TalentTree_TalentManParameters talentMan_Params;
    public TalentTree_ButtonParamaters buttonParams;
    /// <summary>
    /// Holds the origin flags isFromCard, isFromSkillLoot, isGold and isAlreadyBought set by the
    /// ComeFrom… entries. These flags decide whether prices and buy buttons appear, whether the
    /// back buttons show, and which exit path a purchase or a resume takes.
    /// </summary>
    public TalentTree_ShopPanelParameters shopPanel_Params;
    /// <summary>
    /// Describes the trap panel: the list of skill sections to fill, the table that lays them out,
    /// and two debug switches that log the losable and unlosable skills.
    /// </summary>
    public TalentTree_LoseSkillPanelParameters losePanel_Params;
    /// <summary>
    /// isFromRelicHudButton is raised by ComeFromRelicHudButtonCo and sends BackToGameCo down its
    /// relic branch; BackToGameCo clears it again when it finishes.
    /// </summary>
    public TalentTree_RelicPanelParameters relicPanel_Params;
    public TalentTree_UI2DParameters ui2D_Params;
    /// <summary>
    /// Although public, this field is overwritten in Awake with the kit fetched from the panel
    /// manager. Reset can also look it up again by name.
    /// </summary>
    public scr_TalentTree_Kit3D_Wrapper _Kit3D_Wrapper;

    public GameObject passiveTreePrefab;
    public GameObject attackTreePrefab;
    public GameObject mobilityTreePrefab;
    /// <summary>
    /// Energy-line prefabs, one per category; DoBuy picks one by the bought skill's category and
    /// hands it to ShowEnergyLine.
    /// </summary>
    public GameObject prefabPassiveEnergy;
    public GameObject prefabAttackEnergy;
    public GameObject prefabMobilityEnergy;
    /// <summary>
    /// Confirmation UI that OpenConfirmation fills in and ShowConfirmation reveals. Both run only
    /// for purchases made from a skill loot.
    /// </summary>
    public GameObject confirmationPanel;
    public GameObject confirmationContent;
    public UISprite confirmationPowerSprite;
    public UILabel confirmationLabel;
    public UILabel confirmationDescrLabel;
    public UILabel confirmationFlavorLabel;
    public UISprite confirmationUnderSprite;
    public GameObject confirmationFX;
    /// <summary>
    /// Seconds DoBuy waits after the icon flash, minus 0.1; for example, a value of 1.0 gives a 0.9
    /// second pause before the white screen.
    /// </summary>
    public float confirmationDelay;
    /// <summary>
    /// resumeButton is toggled by SetResumeButton and hidden during a purchase. It is a separate
    /// field from buttonParams.buttonResume, whose key binding SetBackButton rewires.
    /// </summary>
    public GameObject resumeButton;
    public GameObject backButton;
    public GameObject panelAndButtons;

    /// <summary>
    /// Set only by DisplayThisPowerInShop. BuyThisPower, DoBuy and OpenConfirmation all read it, so
    /// a power must be displayed before any buy starts.
    /// </summary>
    private scr_SkillPoint _MyDisplayedSkillpoint;
    /// <summary>
    /// Set by ComeFromAltar and left null for other entries. InitRandomSkills clears it when a trap
    /// has no losable skill, so FinishTrap then saves nothing. DoBuy, FinishTrap and
    /// CloseConfirmation check it before writing room flags.
    /// </summary>
    private scr_RoomConfig _RoomConfig;
    
    private scr_Relic _CurrentRelic;
    private List<scr_Relic> _OwnedRelicList = new List<scr_Relic>();
    /// <summary>
    /// Position of the displayed relic in _OwnedRelicList; SwitchRelic steps from it and wraps
    /// around at either end.
    /// </summary>
    private int _CurrentRelicIndexInList;
    private scr_RelicManager _RelicManager;
    /// <summary>
    /// Index of the arm-tattoo material slot on the figure's mesh. It matches slot 1, which Reset,
    /// ResetHand and SetIconOnArm write.
    /// </summary>
    private int _GlyphArmTatooIndex = 1;
    private scr_Relic _MyDisplayedRelic;
    /// <summary>
    /// At most one relic mesh is alive at a time: SpawnMesh destroys the previous one, and
    /// ClickOnBackButton destroys it when leaving the relic view.
    /// </summary>
    private GameObject _SpawnedMeshRelic;
	private UISkillTree _MobilityTree;
    private UISkillTree _BasicTree;
    private UISkillTree _PassiveTree;

    /// <summary>
    /// True while a zoom tween or the shuffle FX is running. The three StartTweenTo… tree methods
    /// and PlayShuffleFX raise it, and TweenChakraFinished lowers it; the GoTo… coroutines poll it
    /// once per frame.
    /// </summary>
    private bool _TweenChakraInMotion;

    //For power unlock Animation
    private bool _EnergyFinished;
    private bool _FirstBoughtMobility;
    private bool _FirstBoughtPassive;
    private bool _FirstBoughtAttack;

    /// <summary>
    /// Input lock. While it is set, every ClickOn… handler, ClickOnBackButton and BuyThisPower
    /// return early.
    /// </summary>
    private bool _Busy;
    /// <summary>
    /// One-shot guard for the three Set…AsDefaultSelected methods. The first call wins, and nothing
    /// in this class clears the flag afterwards.
    /// </summary>
    private bool _DefaultSet;

	/// <summary>
	/// Return if the talent tree is processing an action
	/// </summary>
	public bool IsLocked()
	{
		return _Busy;
	}

	/// <summary>
	/// Make the tree in a busy state
	/// </summary>
	private void LockTree()
	{
		// Set at the start of section transitions, back navigation, the return to game and
		// purchases. It is cleared only in OnEnable, in the failed-purchase exits, and through the
		// public UnlockTree.
		_Busy = true;
	}

	/// <summary>
	/// Make the tree in a maintainable state
	/// </summary>
	public void UnlockTree()
	{
		_Busy = false;
	}

    private void Awake()
    {
		// The Timer panel stays hidden while the tree exists; BackToPauseCo, BackToGameCo and the
		// tutorial relic exit do not all unhide it, but the pause and resume paths do.
		scr_PanelManager.Instance.HideThisPanel("Timer");

        //Main Kit loading
        _Kit3D_Wrapper = scr_PanelManager.Instance.Get3DKit("TalentTree").GetComponent<scr_TalentTree_Kit3D_Wrapper>();
        // The figure's Animator is cached here so that GoToRelic and ClickOnBackButton can toggle
        // its RelicIdle bool.
        talentMan_Params.talentManAnimator = _Kit3D_Wrapper.talentMan.GetComponent<Animator>();
        buttonParams.AssignButton_TweenPlayer(_Kit3D_Wrapper.talentMan);

        //Passive Tree
        UISkillTree passiveTree = NGUITools.AddChild(ui2D_Params.ui2dContainer, passiveTreePrefab).GetComponent<UISkillTree>();
        // Each tree is instantiated under the shared 2D container, keeps its prefab's local
        // position, and is built from the matching node dictionary of TalentTreeManager. Its
        // UIPanel is stored so that Reset and ShowConfirmation can hide it by setting alpha to 0.
        passiveTree.transform.localPosition = passiveTreePrefab.transform.localPosition;
        passiveTree.Init(TalentTreeManager.Instance.newPassiveNodeDict);
        ui2D_Params.passiveTreePanel = passiveTree.GetComponent<UIPanel>();
        _PassiveTree = passiveTree;

        //Basic Tree
        UISkillTree basicTree = NGUITools.AddChild(ui2D_Params.ui2dContainer, attackTreePrefab).GetComponent<UISkillTree>();
        basicTree.transform.localPosition = attackTreePrefab.transform.localPosition;
        basicTree.Init(TalentTreeManager.Instance.newAttackNodeDict);
        ui2D_Params.basicsTreePanel = basicTree.GetComponent<UIPanel>();
        _BasicTree = basicTree;

        //Mobility Tree
        UISkillTree mobilityTree = NGUITools.AddChild(ui2D_Params.ui2dContainer, mobilityTreePrefab).GetComponent<UISkillTree>();
        mobilityTree.transform.localPosition = mobilityTreePrefab.transform.localPosition;
        mobilityTree.Init(TalentTreeManager.Instance.newMobilityNodeDict);
        ui2D_Params.mobilityTreePanel = mobilityTree.GetComponent<UIPanel>();
        _MobilityTree = mobilityTree;
    }

    void OnEnable()
    {
        // Marks the panel manager as being inside the tree and clears any lock left from a
        // previous activation, so clicks work again right away.
        scr_PanelManager.Instance.imInTalentTree = true;
        UnlockTree();

        // The resume and back-to-pause buttons show outside every tutorial, and also inside a
        // tutorial when the relic section is the one displayed.
        bool pauseButtonActive = scr_GameManager.Instance.inTutorial == InTutorialEnum.NotInTutorial || talentMan_Params.displayedSection == TalentTree_SectionEnum.Relic;
        SetResumeButton(pauseButtonActive);
        SetBackToPauseButton(pauseButtonActive);
    }

    private void Init()
    {
        // Relic data comes from the current avatar on every Init, so the owned list and current
        // relic reflect any change made since the panel was last opened. _RelicManager must be set
        // before GoToRelic and EquipThisRelic use it.
        _OwnedRelicList = scr_GOList.Instance.GetCurrentAvatarScript().relics.GetOwnedRelics();
        _CurrentRelic = scr_GOList.Instance.GetCurrentAvatarScript().relics.currentRelic;
        _RelicManager = scr_GOList.Instance.GetCurrentAvatarScript().relics;

        // Every entry point (EmuleClickOnButton and the ComeFrom… methods) goes through Init, so
        // each of them starts from the default full-tree layout that Reset builds.
        Reset();
    }

    //Restore the state of the Tree
    private void Reset()
    {
        // Closes the shop and relic panels and returns to FullTree. It hides the back button,
        // shows the controller accept button, and disables every skill-point collider because no
        // tree section is active.
        shopPanel_Params.shopPanelContainer.SetActive(false);
        shopPanel_Params.isDisplayed = false;
        relicPanel_Params.relicPanelContainer.SetActive(false);
        relicPanel_Params.isDisplayed = false;
        talentMan_Params.displayedSection = TalentTree_SectionEnum.FullTree;
        SetBackButton(false);
        SetControllerAcceptButton(true);
        SetSkillPointCollider();

        // Unity's overloaded == treats a destroyed component as null, so this also catches a kit
        // that was destroyed while this script lives. The fallback finds the kit by scene object
        // name and throws if no such object exists.
        if (_Kit3D_Wrapper == null)
        {
            //for some reason, sometime, this is killed but this script is still there.
            _Kit3D_Wrapper = GameObject.Find("TalentTree_3DKit").GetComponent<scr_TalentTree_Kit3D_Wrapper>();
        }

        //Move the Talentman to its default position
        _Kit3D_Wrapper.talentMan.transform.localPosition = talentMan_Params.originalPosition;
        _Kit3D_Wrapper.talentMan.transform.localEulerAngles = talentMan_Params.originalRotation;
        _Kit3D_Wrapper.talentMan.transform.localScale = talentMan_Params.originalScale;

        // The figure's mesh must have at least three material slots: slot 0 keeps its base
        // material, slot 1 gets the tier-1 hand material and slot 2 the lit outline. Assigning a
        // new array is what applies the change.
        Material[] mat = new Material[_Kit3D_Wrapper.talentManMesh.materials.Length];
        mat[0] = _Kit3D_Wrapper.talentManMesh.materials[0];
        mat[1] = _Kit3D_Wrapper.handMaterialT1;
        mat[2] = _Kit3D_Wrapper.handOutlineOn;
        _Kit3D_Wrapper.talentManMesh.materials = mat;

        //Set Fxs
        _Kit3D_Wrapper.armFXT2.SetActive(false);
        _Kit3D_Wrapper.armFXT3.SetActive(false);
        _Kit3D_Wrapper.eyesFXOnClick.SetActive(false);
        _Kit3D_Wrapper.handFXT1.SetActive(false);
        _Kit3D_Wrapper.handFXT2.SetActive(false);
        _Kit3D_Wrapper.handFXT3.SetActive(false);

        //Hide Panels
        ui2D_Params.passiveTreePanel.alpha = 0;
        // All three tree panels start invisible; only the tween chosen by a GoTo… method brings
        // one in.
        ui2D_Params.basicsTreePanel.alpha = 0;
        ui2D_Params.mobilityTreePanel.alpha = 0;

        //Restore Buttons
        buttonParams.mainTreeButton.passiveButton_FrameBox.alpha = 1;
        // Frames and full-tree icons are restored to full opacity before ResetTreeButtonsStates,
        // which may dim some of them to 0.4 again.
        buttonParams.mainTreeButton.basicButton_FrameBox.alpha = 1;
        buttonParams.mainTreeButton.mobilityButton_FrameBox.alpha = 1;
        buttonParams.mainTreeButton.relicButton_FrameBox.alpha = 1;
        ui2D_Params.fullTree_PassiveIcon.alpha = 1;
        ui2D_Params.fullTree_BasicIcon.alpha = 1;
        ui2D_Params.fullTree_MobilityIcon.alpha = 1;
        ui2D_Params.fullTree_RelicIcon.alpha = 1;

        // The relic button is enabled only when the avatar is out of combat; the three tree
        // buttons are always enabled here, and altar entries restrict them afterwards.
        ResetTreeButtonsStates();

        SetMainTreeButtonCollider(true);

        // White is the full-tree light colour; each section sets its own colour, and
        // ClickOnBackButton restores white.
        SetLight(Color.white);
    }

    //Called when the user click on a button
    public void EmuleClickOnButton(TalentTree_SectionEnum type)
    {
        // Runs Init, and with it Reset, before moving. Unlike the ClickOn… handlers it does not
        // check IsLocked.
        Init();

        // Only the three tree sections are handled; Relic, FullTree or any other value just leaves
        // the freshly reset full tree.
        switch (type)
        {
            case TalentTree_SectionEnum.Passive:
                StartCoroutine(GoToPassive());
                break;
            case TalentTree_SectionEnum.Basicattack:
                StartCoroutine(GoToBasic());
                break;
            case TalentTree_SectionEnum.Mobility:
                StartCoroutine(GoToMobility());
                break;
        }
    }

    public void ClickOnDisabledButton()
    {
        // Plays the invalid-target sound when a greyed-out tree button is pressed.
        LoF_AudioUtilities.PlaySFX(LoF_AudioManager.Instance.uiSFX.invalidTarget, false);
    }

    public void ClickOnPassive()
    {
		// Clicks that arrive during a transition or purchase are dropped rather than queued.
		if (IsLocked())
			return;
		
		StartCoroutine(GoToPassive());
    }

    public void ClickOnBasic()
    {
		if (IsLocked())
			return;
		
		StartCoroutine(GoToBasic());
    }

    public void ClickOnMobility()
    {
		if (IsLocked())
			return;
		
		StartCoroutine(GoToMobility());
    }

    public void ClickOnRelic()
    {
		if (IsLocked())
			return;

        // The relic view has no zoom coroutine, so GoToRelic runs synchronously and keeps the tree
        // locked.
        GoToRelic();
    }

    /// <summary>
    /// Zooms to the relic view and fills the relic panel. A null relic argument falls back to the
    /// relic manager's current relic, so _RelicManager must already be set by Init.
    /// </summary>
    private void GoToRelic(scr_Relic relic = null)
    {
		// Unlike the tree sections, this path raises no _TweenChakraInMotion, since nothing here
		// waits on a tween.
		LockTree();
        StartTweenToRelic();
        StartTweenShowRelic();
        HideMainTreeButtons();
        SetBackButton(true);
        SetControllerAcceptButton(false);
        SetMainTreeButtonCollider(false);

        // RelicIdle stays true until ClickOnBackButton sets it back to false.
        talentMan_Params.talentManAnimator.SetBool("RelicIdle", true);
        talentMan_Params.displayedSection = TalentTree_SectionEnum.Relic;
        buttonParams.backToMainTreeButton.ActiveTween(TalentTree_SectionEnum.Relic, true);
        // Points the back button's key binding at the relic button of the main tree, in the same
        // way each GoTo… points it at its own section's button.
        buttonParams.backToMainTreeButton.keyBind.onClick = buttonParams.mainTreeButton.relicButton.gameObject;
        // Called after displayedSection becomes Relic, so no tree matches and every skill-point
        // collider and auto-click navigator is disabled.
        SetSkillPointCollider();
        SetLight(ui2D_Params.relicColor.lightRoomColor);

        //Relic panel
        relicPanel_Params.relicPanelContainer.SetActive(true);
        relicPanel_Params.isDisplayed = true;
        // The chosen relic drives both the panel text and the mesh and materials spawned on the
        // figure's arm.
        _CurrentRelic = relic ?? _RelicManager.currentRelic;
        DisplayRelicOnPanel(_CurrentRelic);
        SetIconOnArm(_CurrentRelic);

        LoF_AudioUtilities.PlaySFX(LoF_AudioManager.Instance.uiSFX.UpgradeScreen_GlyphTranslation, false); // Sound for the start of the tween chakra

        // When the relic HUD button opened the tree, the zoom and gesture sounds that tree
        // sections always play are added here.
        if (relicPanel_Params.isFromRelicHudButton)
        {
            LoF_AudioUtilities.PlaySFX(LoF_AudioManager.Instance.uiSFX.upgradeScreen_Zoom, false);
            LoF_AudioUtilities.PlaySFX(LoF_AudioManager.Instance.uiSFX.achievement_RedeemToken, false);
        }

        // The last argument of Play_Music selects the screen state: 0 full tree, 1 passive, 2
        // attack, 3 mobility, 4 relic.
        LoF_AudioManager.Instance.Play_Music(LoF_AudioManager.Instance.musics.upgradeScreen, "upgrade_status", 4); // Music for the Relic selection
    }

    /// <summary>
    /// Zooms to the passive tree. StartCoroutine runs this body at once up to the first yield, so
    /// every flag and button set before the loop is in place before the caller's next line runs.
    /// </summary>
    private IEnumerator GoToPassive()
    {
		LockTree();
        // Raises _TweenChakraInMotion before the tween starts, so the first wait below holds until
        // the zoom tween reports completion through TweenChakraFinished.
        StartTweenToPassive();
        HideMainTreeButtons();
        ResetHand();

        // From a skill loot, the back button, accept button and main-button colliders keep the
        // state Reset gave them, and ComeFromSkillLoot hides the exit buttons right after.
        if (!shopPanel_Params.isFromSkillLoot)
        {
            SetBackButton(true);
            SetControllerAcceptButton(false);
            SetMainTreeButtonCollider(false);
        }
        talentMan_Params.displayedSection = TalentTree_SectionEnum.Passive;
        buttonParams.backToMainTreeButton.ActiveTween(TalentTree_SectionEnum.Passive, true);
        buttonParams.backToMainTreeButton.keyBind.onClick = buttonParams.mainTreeButton.passiveButton.gameObject;
        // Called after displayedSection changes, so only the passive tree's colliders and
        // auto-click navigators become active.
        SetSkillPointCollider();
        SetLight(ui2D_Params.passiveColor.lightRoomColor);

        LoF_AudioUtilities.PlaySFX(LoF_AudioManager.Instance.uiSFX.upgradeScreen_Zoom, false); // Sound for the start of the Zoom
        LoF_AudioUtilities.PlaySFX(LoF_AudioManager.Instance.uiSFX.achievement_RedeemToken, false); // Sound for TalenMan gesture.
        LoF_AudioManager.Instance.Play_Music(LoF_AudioManager.Instance.musics.upgradeScreen, "upgrade_status", 1); // Music for Passive

        // First wait: the zoom tween. PlayShuffleFX then raises the flag again, and the second
        // wait holds until the shuffle FX ends, so the tree is shown only after both are done.
        while (_TweenChakraInMotion)
            yield return new WaitForEndOfFrame();
        PlayShuffleFX(TalentTree_SectionEnum.Passive);

        while (_TweenChakraInMotion)
            yield return new WaitForEndOfFrame();
        StartTweenShowPassive();
    }

    private IEnumerator GoToBasic()
    {
		LockTree();
        // Same sequence as GoToPassive, with the attack tween, basic button, basic light colour
        // and music state 2.
        StartTweenToAttack();
        HideMainTreeButtons();
        ResetHand();

        if (!shopPanel_Params.isFromSkillLoot)
        {
            SetBackButton(true);
            SetControllerAcceptButton(false);
            SetMainTreeButtonCollider(false);
        }
        talentMan_Params.displayedSection = TalentTree_SectionEnum.Basicattack;
        buttonParams.backToMainTreeButton.ActiveTween(TalentTree_SectionEnum.Basicattack, true);
        buttonParams.backToMainTreeButton.keyBind.onClick = buttonParams.mainTreeButton.basicButton.gameObject;
        SetSkillPointCollider();
        SetLight(ui2D_Params.basicAttackColor.lightRoomColor);

        LoF_AudioUtilities.PlaySFX(LoF_AudioManager.Instance.uiSFX.upgradeScreen_Zoom, false); // Sound for the start of the Zoom
        LoF_AudioUtilities.PlaySFX(LoF_AudioManager.Instance.uiSFX.achievement_RedeemToken, false); // Sound for TalenMan gesture.
        LoF_AudioManager.Instance.Play_Music(LoF_AudioManager.Instance.musics.upgradeScreen, "upgrade_status", 2); // Music for Attack

        while (_TweenChakraInMotion)
            yield return new WaitForEndOfFrame();
        PlayShuffleFX(TalentTree_SectionEnum.Basicattack);

        while (_TweenChakraInMotion)
            yield return new WaitForEndOfFrame();
        StartTweenShowAttack();
    }

    private IEnumerator GoToMobility()
    {
		LockTree();
        // Same sequence as GoToPassive, with the mobility tween, mobility button, mobility light
        // colour and music state 3.
        StartTweenToMobility();
        HideMainTreeButtons();
        ResetHand();

        if (!shopPanel_Params.isFromSkillLoot)
        {
            SetBackButton(true);
            SetControllerAcceptButton(false);
            SetMainTreeButtonCollider(false);
        }
        talentMan_Params.displayedSection = TalentTree_SectionEnum.Mobility;
        buttonParams.backToMainTreeButton.ActiveTween(TalentTree_SectionEnum.Mobility, true);
        buttonParams.backToMainTreeButton.keyBind.onClick = buttonParams.mainTreeButton.mobilityButton.gameObject;
        SetSkillPointCollider();
        SetLight(ui2D_Params.mobilityColor.lightRoomColor);

        LoF_AudioUtilities.PlaySFX(LoF_AudioManager.Instance.uiSFX.upgradeScreen_Zoom, false); // Sound for the start of the Zoom
        LoF_AudioUtilities.PlaySFX(LoF_AudioManager.Instance.uiSFX.achievement_RedeemToken, false); // Sound for TalenMan gesture.
        LoF_AudioManager.Instance.Play_Music(LoF_AudioManager.Instance.musics.upgradeScreen, "upgrade_status", 3); // Music for Mobility

        while (_TweenChakraInMotion)
            yield return new WaitForEndOfFrame();
        PlayShuffleFX(TalentTree_SectionEnum.Mobility);

        while (_TweenChakraInMotion)
            yield return new WaitForEndOfFrame();
        StartTweenShowMobility();
    }

    public void AutoSelectPassive()
    {
        // Chooses which skill point to preselect with ChoosePowerToDisplay, shows it in the shop,
        // and marks it with the selection circle.
        scr_SkillPoint displayPower = ChoosePowerToDisplay(_PassiveTree);
		DisplayThisPowerInShop(displayPower);

		displayPower.SetSelectedCircle(true);

        // Turning the GameObject off and on makes the startsSelected change take effect. The same
        // refresh is used in the Set…AsDefaultSelected methods.
        displayPower.GetComponent<scr_UIKeyNavigationOverride>().startsSelected = true;
        displayPower.gameObject.SetActive(false);
        displayPower.gameObject.SetActive(true);
    }

    public void AutoSelectMobility()
    {
        // During the cards tutorial with mouse input, no mobility power is preselected; with a
        // controller the preselection still happens, because navigation needs a starting point.
        if (scr_GameManager.Instance.inTutorial == InTutorialEnum.CardsTutorial && !scr_UserInput.Instance.usingController)
        {
            return;
        }

        scr_SkillPoint displayPower = ChoosePowerToDisplay(_MobilityTree);
		DisplayThisPowerInShop(displayPower);

		displayPower.SetSelectedCircle(true);

        displayPower.GetComponent<scr_UIKeyNavigationOverride>().startsSelected = true;
        displayPower.gameObject.SetActive(false);
        displayPower.gameObject.SetActive(true);
    }

    public void AutoSelectBasic()
    {
        scr_SkillPoint displayPower = ChoosePowerToDisplay(_BasicTree);

        DisplayThisPowerInShop(displayPower);

        displayPower.SetSelectedCircle(true);

        displayPower.GetComponent<scr_UIKeyNavigationOverride>().startsSelected = true;
        displayPower.gameObject.SetActive(false);
        displayPower.gameObject.SetActive(true);
    }

    //Call at the end of the Tween
    public void TweenChakraFinished()
    {
        // Public so that the tween objects can report completion; PlayShuffleFXCo also calls it on
        // each of its exits.
        _TweenChakraInMotion = false;
    }
    
    public void PlayShuffleFX(TalentTree_SectionEnum section)
    {
        // The flag goes up before the coroutine starts, so a GoTo… loop that checks it on the same
        // frame keeps waiting.
        _TweenChakraInMotion = true;
        StartCoroutine(PlayShuffleFXCo(section));
    }
    
    private IEnumerator PlayShuffleFXCo(TalentTree_SectionEnum section)
    {
        // A section the player has already entered skips the shuffle. Any section value other than
        // the three trees exits without calling TweenChakraFinished, which would leave a waiting
        // GoTo… coroutine stuck.
        bool entered;
        switch (section)
        {
            case TalentTree_SectionEnum.Basicattack:
                entered = scr_GOList.Instance.GetPlayerScript().hasEnteredBasicTree;
                break;
            case TalentTree_SectionEnum.Mobility:
                entered = scr_GOList.Instance.GetPlayerScript().hasEnteredMobilityTree;
                break;
            case TalentTree_SectionEnum.Passive:
                entered = scr_GOList.Instance.GetPlayerScript().hasEnteredPassiveTree;
                break;
            default:
                yield break;
        }
        if (entered)
        {
            // player already seen all cards once so we don't show it again
            TweenChakraFinished();
            yield break;
        }        
        // Waits one frame before choosing the FX. The FX choice follows displayedSection rather
        // than the section argument; the GoTo… coroutines always set both to the same value.
        yield return new WaitForEndOfFrame();        
        GameObject fxGO;
        switch (talentMan_Params.displayedSection)
        {
            case TalentTree_SectionEnum.Basicattack:
                fxGO = buttonParams.mainTreeButton.basicTreeSphereFX;
                LoF_AudioUtilities.PlaySFX(LoF_AudioManager.Instance.uiSFX.upgradeScreen_Shuffle_Attack, false); // Call the Sound for the Attack shuffle
                break;
            case TalentTree_SectionEnum.Mobility:
                fxGO = buttonParams.mainTreeButton.mobilityTreeSphereFX;
                LoF_AudioUtilities.PlaySFX(LoF_AudioManager.Instance.uiSFX.upgradeScreen_Shuffle_Mobility, false); // Call the Sound for the Mobility shuffle
                break;
            case TalentTree_SectionEnum.Passive:
                fxGO = buttonParams.mainTreeButton.passiveTreeSphereFX;
                LoF_AudioUtilities.PlaySFX(LoF_AudioManager.Instance.uiSFX.upgradeScreen_Shuffle_Passive, false); // Call the Sound for the Passive shuffle
                break;
            default:
                fxGO = null;
                break;
        }        
        if (fxGO == null)
        {
            //just in case...
            TweenChakraFinished();
            yield break;
        }
        // Records the entry through the player script before the FX plays. The hasEntered… flag
        // read above is what lets later visits skip this shuffle.
        scr_GOList.Instance.GetPlayerScript().EnterTalentTree(section);
        fxGO.SetActive(true);
        // Counts unscaled time so the FX still ends while Time.timeScale is 0. For example, with
        // talentTreeSphereFXTime 1.5 at 60 fps the loop runs about 91 frames, stopping once
        // waitedFor exceeds 1.5.
        float waitedFor = 0;
        while (waitedFor <= buttonParams.mainTreeButton.talentTreeSphereFXTime)
        {
            yield return new WaitForEndOfFrame();
            waitedFor += Time.unscaledDeltaTime;
        } 
        // The sphere FX is replaced by the matching splash FX. The tween flag is cleared only
        // after that swap, so the tree panel appears after the splash starts.
        fxGO.SetActive(false);
        switch (talentMan_Params.displayedSection)
        {
            case TalentTree_SectionEnum.Basicattack:
                buttonParams.mainTreeButton.basicSphereSplashFX.SetActive(true);
                break;
            case TalentTree_SectionEnum.Mobility:
                buttonParams.mainTreeButton.mobilitySphereSplashFX.SetActive(true);
                break;
            case TalentTree_SectionEnum.Passive:
                buttonParams.mainTreeButton.passiveSphereSplashFX.SetActive(true);
                break;
            default:
                fxGO = null;
                break;
        }
        TweenChakraFinished();
    }

    public void ClickOnBackButton()
    {
		// Returns from any section to the full tree. Ignored while locked; otherwise it locks
		// until something calls UnlockTree, typically at the end of the back tween.
		if (IsLocked())
			return;

        LockTree();
        StartTweenToFull();

        // Leaving the relic view keeps the current arm material in slot 1, which is the equipped
        // relic's tier material, and relights the outline in slot 2. It turns off every hand, arm
        // and eye FX and destroys the spawned relic mesh.
        if (talentMan_Params.displayedSection == TalentTree_SectionEnum.Relic)
        {
            talentMan_Params.talentManAnimator.SetBool("RelicIdle", false);
            relicPanel_Params.relicPanelContainer.SetActive(false);
            relicPanel_Params.isDisplayed = false;

            Material[] mat = new Material[_Kit3D_Wrapper.talentManMesh.materials.Length];
            mat[0] = _Kit3D_Wrapper.talentManMesh.materials[0];
            mat[1] = _Kit3D_Wrapper.talentManMesh.materials[1];
            mat[2] = _Kit3D_Wrapper.handOutlineOn;
            _Kit3D_Wrapper.talentManMesh.materials = mat;

            _Kit3D_Wrapper.armFXT2.SetActive(false);
            _Kit3D_Wrapper.armFXT3.SetActive(false);
            _Kit3D_Wrapper.eyesFXOnClick.SetActive(false);
            _Kit3D_Wrapper.handFXT1.SetActive(false);
            _Kit3D_Wrapper.handFXT2.SetActive(false);
            _Kit3D_Wrapper.handFXT3.SetActive(false);

            if (_SpawnedMeshRelic)
                Destroy(_SpawnedMeshRelic);
        }

        // Either panel may be open depending on the section left; both are closed so the full tree
        // starts clean.
        if (shopPanel_Params.isDisplayed)
        {
            shopPanel_Params.shopPanelContainer.SetActive(false);
            shopPanel_Params.isDisplayed = false;
        }
        if (relicPanel_Params.isDisplayed)
        {
            relicPanel_Params.relicPanelContainer.SetActive(false);
            relicPanel_Params.isDisplayed = false;
        }
        SetBackButton(false);
        SetControllerAcceptButton(true);
        // displayedSection becomes FullTree before SetSkillPointCollider, so all three trees lose
        // their colliders and navigators.
        talentMan_Params.displayedSection = TalentTree_SectionEnum.FullTree;
        SetSkillPointCollider();

        SetLight(Color.white);

        LoF_AudioUtilities.PlaySFX(LoF_AudioManager.Instance.uiSFX.upgradeScreen_Back, false); // Sound for the back tween
        LoF_AudioUtilities.PlaySFX(LoF_AudioManager.Instance.uiSFX.menuBack, false); // Sound for the TalentMan gesture.
        LoF_AudioManager.Instance.Play_Music(LoF_AudioManager.Instance.musics.upgradeScreen, "upgrade_status", 0); // Music for the full tree selection
    }

    /// <summary>
    /// Tweens start by sending OnClick to a tween-player object, as a click would. StartTweenToFull
    /// and StartTweenToRelic leave _TweenChakraInMotion untouched, because nothing waits on them.
    /// </summary>
    public void StartTweenToFull()
    {
        buttonParams.tweenBackToFull.SendMessage("OnClick");
    }

    public void StartTweenToRelic()
    {
        buttonParams.tweenRelic.SendMessage("OnClick");
    }

    public void StartTweenToAttack()
    {
        // The three tree-zoom tweens raise the flag so that their GoTo… coroutine waits for
        // TweenChakraFinished before playing the shuffle.
        _TweenChakraInMotion = true;
        buttonParams.tweenAttack.SendMessage("OnClick");
    }

    public void StartTweenToPassive()
    {
        _TweenChakraInMotion = true;
        buttonParams.tweenPassive.SendMessage("OnClick");
    }

    public void StartTweenToMobility()
    {
        _TweenChakraInMotion = true;
        buttonParams.tweenMobility.SendMessage("OnClick");
    }

    public void StartTweenShowRelic()
    {
        // The Show… tweens bring the section's panel content in once the zoom is over; only the
        // tree versions are started from the GoTo… coroutines after both waits.
        buttonParams.tweenShowRelic.SendMessage("OnClick");
    }

    public void StartTweenShowAttack()
    {
        buttonParams.tweenShowAttack.SendMessage("OnClick");
    }

    public void StartTweenShowPassive()
    {
        buttonParams.tweenShowPassive.SendMessage("OnClick");
    }

    public void StartTweenShowMobility()
    {
        buttonParams.tweenShowMobility.SendMessage("OnClick");
    }

    public void ClickOnBackToPause()
    {
        // The coroutine runs on the panel manager rather than on this component, so it keeps going
        // after it deletes the TalentTree panel midway.
        scr_PanelManager.Instance.StartCoroutine(BackToPauseCo());
    }
    
    private IEnumerator BackToPauseCo()
    {
        // Covers the screen before any panel swap and waits for that fade, so the exchange of
        // panels is never seen.
        yield return scr_PanelManager.Instance.EnableSuperBlackScreen(true);

        // At the card table, the table and its UI layout are restored because the pause menu
        // returns over it.
        if (scr_GameManager.Instance.currentGameState.currentLevelState == inGameState.CardTable)
        {
            scr_PanelManager.Instance.UnhideTable();
            scr_PanelManager.Instance.HideUIElementForTable();
        }
        LoF_AudioUtilities.PlaySFX(LoF_AudioManager.Instance.uiSFX.menuBack, false);
		LoF_AudioManager.Instance.Play_Music();

        scr_PanelManager.Instance.imInTalentTree = false;
        // Opens Pause with its black filter before deleting TalentTree, then unhides Timer and
        // fades the super black screen out last.
        scr_PanelManager.Instance.AddPanel("Pause");
		scr_PanelManager.Instance.EnableBlackFilter(true, true);
        scr_PanelManager.Instance.DeletePanel("TalentTree");
		scr_PanelManager.Instance.UnhidePanel("Timer");

        yield return scr_PanelManager.Instance.EnableSuperBlackScreen(false);
    }
    
    public void ClickOnBackToGame()
    {
        // Runs on the panel manager for the same reason as BackToPauseCo: it deletes this panel
        // before it finishes.
        scr_PanelManager.Instance.StartCoroutine(BackToGameCo());
    }
    
    private IEnumerator BackToGameCo()
    {
        // Locks the tree so no click or purchase starts while the exit fades play.
        LockTree();
        LoF_AudioUtilities.PlaySFX(LoF_AudioManager.Instance.uiSFX.resume, false);
        LoF_AudioManager.Instance.Play_Music(LoF_AudioManager.Instance.musics.upgradeScreen, "upgrade_status", 0);
        LoF_AudioManager.Instance.Stop_Music(LoF_AudioManager.Instance.musics.upgradeScreen);
        // Three exit modes: back to the altar's card table, back from the relic HUD entry, or a
        // plain resume from pause. Each mode covers the screen before restoring its UI.
        if (shopPanel_Params.isFromCard)
        {
            shopPanel_Params.shopScript.upgradeButtonFX.SetActive(false);
            shopPanel_Params.shopScript.freeUpgradeButtonFX.SetActive(false);
            yield return scr_PanelManager.Instance.EnableBlackScreen(true);
            scr_PanelManager.Instance.UnhidePanel("Level");
            scr_GameManager.Instance.currentGameState.currentLevelState = inGameState.CardTable;
            scr_ResourceManager.Instance.currentLevel.ShowTable();
        }
        else if (relicPanel_Params.isFromRelicHudButton)
        {
            // The relic HUD entry restores pausing, gameplay UI, sounds and the SecretRoom panel.
            // Time is restored one frame later through PauseTheTime, which runs on the game
            // manager so this panel's deletion does not stop it.
            scr_InGamePauseButton.canPause = true;
            yield return scr_PanelManager.Instance.EnableSuperBlackScreen(true);
            scr_PanelManager.Instance.UnhideGamePlayUIPanel();
            LoF_AudioUtilities.PauseAllCurrentSounds(false);
            scr_PanelManager.Instance.UnhidePanel("SecretRoom");
            scr_GameManager.Instance.StartCoroutine(PauseTheTime(false));
            // Each link of the chain is checked, so a level without a card table or glyph key icon
            // skips the hide.
            if (scr_ResourceManager.Instance.currentLevel != null)
            {
                if (scr_ResourceManager.Instance.currentLevel.cardTable != null)
                {
                    if (scr_ResourceManager.Instance.currentLevel.cardTable.GlyphKeyicon != null)
                    {
                        scr_ResourceManager.Instance.currentLevel.cardTable.GlyphKeyicon.SetVisibility(false);
                    }
                }
            }
            scr_OffScreen_Indicator_Manager.Instance.gameObject.SetActive(true);
        }
        else
        {
            LoF_AudioUtilities.PlaySFX(LoF_AudioManager.Instance.uiSFX.resume, false);
            yield return scr_PanelManager.Instance.EnableSuperBlackScreen(true);

            scr_PanelManager.Instance.UnhideGamePlayUIPanel();
            // A plain resume restores time at once to the debug time ratio rather than to a fixed
            // 1.
            Time.timeScale = scr_DevManager.Instance.debugTimeRatio;
            scr_OffScreen_Indicator_Manager.Instance.gameObject.SetActive(true);

            scr_InGamePauseButton.onPause = false;
            LoF_AudioUtilities.PauseAllCurrentSounds(false);
        }

        // Avatar controls are released only outside the card table and the upgrade card; in those
        // two states the table keeps input.
        if (scr_GameManager.Instance.currentGameState.currentLevelState != inGameState.CardTable &&
            scr_GameManager.Instance.currentGameState.currentLevelState != inGameState.UpgradeCard)
        {
            scr_GOList.Instance.GetCurrentAvatarScript().PauseControls(false);
        }

        scr_PanelManager.Instance.imInTalentTree = false;
		LoF_AudioManager.Instance.Play_Music();

        // Origin flags are cleared so the next opening of a tree panel does not inherit this
        // exit's mode.
        shopPanel_Params.isFromCard = false;
        if (relicPanel_Params.isFromRelicHudButton)
        {
            relicPanel_Params.isFromRelicHudButton = false;
        }
        // After the card-table branch above set the state, the table and its UI layout are shown
        // again here.
        if (scr_GameManager.Instance.currentGameState.currentLevelState == inGameState.CardTable)
        {
            scr_PanelManager.Instance.UnhideTable();
            scr_PanelManager.Instance.HideUIElementForTable();
        }
        // In the cards tutorial the step and exit panels are restored and the boomerang image that
        // DisplayRelicOnPanel may have shown is hidden.
        if (scr_GameManager.Instance.inTutorial == InTutorialEnum.CardsTutorial)
        {
            scr_PanelTutorial tuto = scr_PanelManager.Instance.GetOrAddPanel("Tuto").GetComponent<scr_PanelTutorial>();
            scr_TutorialManager.Instance.RestoreStepPanel();
            scr_TutorialManager.Instance.TryRestoreExitPanel();
            tuto.EnableBoomerangImage(false);
        }

        // Both black screens are turned off without waiting, every hidden panel is shown, and then
        // the TalentTree panel is deleted with Timer unhidden.
        scr_PanelManager.Instance.EnableBlackScreen(false);
        scr_PanelManager.Instance.EnableSuperBlackScreen(false);
        scr_PanelManager.Instance.UnHideAllPanels();

        scr_PanelManager.Instance.DeletePanel("TalentTree");
		scr_PanelManager.Instance.UnhidePanel("Timer");
    }

    private IEnumerator PauseTheTime(bool pause)
    {
        // Waits for the end of the frame before touching Time.timeScale: 0 when pausing, otherwise
        // the debug time ratio.
        yield return new WaitForEndOfFrame();
        if (pause)
            Time.timeScale = 0;
        else
            Time.timeScale = scr_DevManager.Instance.debugTimeRatio;
    }

    /// <summary>
    /// Returns to the altar's card table without a fade. It is used by CloseConfirmation after a
    /// card purchase.
    /// </summary>
    public void ExitByAltar()
    {
        LoF_AudioUtilities.PlaySFX(LoF_AudioManager.Instance.uiSFX.menuBack, false);

        // The level state becomes CardTable before the table is unhidden, so the table UI sees the
        // right state.
        scr_GameManager.Instance.currentGameState.currentLevelState = inGameState.CardTable;
        buttonParams.buttonContainer.SetActive(true);
        scr_PanelManager.Instance.imInTalentTree = false;
        scr_PanelManager.Instance.UnhideTable();
        scr_PanelManager.Instance.HideUIElementForTable();
        // In the cards tutorial, finishing here counts as completing the talent card step and
        // re-checks the key.
        if (scr_GameManager.Instance.inTutorial == InTutorialEnum.CardsTutorial)
        {
            scr_TutorialManager.Instance.FinishedTalentCard();
            scr_TutorialManager.Instance.CheckForKey();
        }
        scr_PanelManager.Instance.DeletePanel("TalentTree");
        scr_PanelManager.Instance.EnableBlackScreen(false);
    }

    private IEnumerator BackToCardTableByGlyphsCo()
    {
        // Exit used by the cards tutorial after equipping a relic: it releases controls, shows the
        // tree buttons, then spreads the tutorial updates over the following frames.
        LoF_AudioUtilities.PlaySFX(LoF_AudioManager.Instance.uiSFX.menuBack, false);
        scr_GOList.Instance.GetCurrentAvatarScript().PauseControls(false);
        buttonParams.buttonContainer.SetActive(true);
        // Each yield null moves the next step to a later frame, so the boomerang image is hidden
        // and the key check runs one frame apart.
        yield return null;
        scr_PanelManager.Instance.GetOrAddPanel("Tuto").GetComponent<scr_PanelTutorial>().EnableBoomerangImage(false);
        yield return null;
        scr_TutorialManager.Instance.CheckForKey();
        scr_PanelManager.Instance.imInTalentTree = false;
        scr_PanelManager.Instance.DeletePanel("TalentTree");
        // Ends the current room right after the panel is deleted.
        scr_ResourceManager.Instance.currentLevel.EndCurrentRoom(true, false);
    }

    public void ComeFromRelicHudButton(scr_Relic newRelic)
    {
        StartCoroutine(ComeFromRelicHudButtonCo(newRelic));
    }

    private IEnumerator ComeFromRelicHudButtonCo(scr_Relic newRelic)
    {
        // The flag must be set before Init and GoToRelic, so that GoToRelic plays the extra zoom
        // sounds and BackToGameCo later takes the relic branch.
        relicPanel_Params.isFromRelicHudButton = true;
        Init();
        GoToRelic(newRelic);
        // GoToRelic turned the back button on; here it is turned off again so that the resume
        // button, bound to MenuCancel, is the only way out.
        SetBackButton(false);
        SetControllerAcceptButton(false);
        SetResumeButton(true);
        resumeButton.GetComponent<scr_UIKeyBindingRewired>().rewiredAction = ActionType.MenuCancel;
        SetBackToPauseButton(false);
        // Waits three frames before lifting the super black screen, so the relic tween and mesh
        // are in place before they become visible.
        yield return null;
        yield return null;
        yield return null;
        scr_PanelManager.Instance.EnableSuperBlackScreen(false);
    }

    public void ComeFromPause()
    {
        // Opening from pause is browse-only: isFromCard is cleared, so prices and buy buttons stay
        // hidden and every tree button remains enabled from Reset.
        scr_PanelManager.Instance.EnableSuperBlackScreen(false);
        shopPanel_Params.isFromCard = false;
        Init();
        buttonParams.buttonContainer.SetActive(true);

        // Makes basic attack the initial controller focus, unless _DefaultSet was already used on
        // this instance.
        SetBasicAsDefaultSelected();
    }

    public void ComeFromAltar(scr_RoomConfig roomConfig)
    {
        // An altar whose upgrade is already bought opens in browse mode with isAlreadyBought set;
        // otherwise it opens in purchase mode.
        shopPanel_Params.isFromCard = !roomConfig.upgradePurchased;
        shopPanel_Params.isGold = roomConfig.isGold;
        shopPanel_Params.isAlreadyBought = roomConfig.upgradePurchased;
        // Gold altars re-initialise all three trees for gold before Init resets the view.
        if (shopPanel_Params.isGold)
        {
            _BasicTree.ReInitForGold();
            _PassiveTree.ReInitForGold();
            _MobilityTree.ReInitForGold();
        }

        Init();
        buttonParams.buttonContainer.SetActive(true);

        // _RoomConfig is stored after Init, and it is read later by ShowMainTreeButtons, the buy
        // path and CloseConfirmation.
        _RoomConfig = roomConfig;
        
        // Restricts the tree buttons to the room's upgrade type, or disables all of them for a
        // trap room.
        SetTreebuttonsStates(roomConfig.upgrade, roomConfig.isTrap);

        // Shows the not-enough-mana warning only when the character is not Rasimov, nothing
        // offered is affordable, and the altar is neither gold nor a trap.
        if (scr_GOList.Instance.GetCurrentAvatarScript().currentCharacter != CharacterEnum.Rasimov && 
            !CanBuySomething(roomConfig.upgrade) && !roomConfig.isGold && !roomConfig.isTrap)
        {
            SetWarning(true);
        }

        // A trap room swaps the galaxy for the trap FX and background, hides the tree buttons and
        // the resume button, and opens the lose-a-skill choice.
        if (roomConfig.isTrap)
        {
            SetBackButton(false);
            SetControllerAcceptButton(true);
            SetResumeButton(false);

            _Kit3D_Wrapper.galaxy.SetActive(false);
            _Kit3D_Wrapper.trapFX.SetActive(true);
            _Kit3D_Wrapper.trapFlavor.SetActive(true);
            _Kit3D_Wrapper.background.mainTexture = _Kit3D_Wrapper.trapBG;
            _Kit3D_Wrapper.background.color = Color.white;

            buttonParams.buttonContainer.SetActive(false);

            SetTrapChoice();
        }

        SetBackToPauseButton(false);
        ResetHand();
        scr_PanelManager.Instance.EnableBlackScreen(false);
    }

    public void ComeFromSkillLoot(upgradeType type)
    {
        // The flag is set before Init and before the GoTo… call, so the GoTo… coroutine skips the
        // back-button setup and later purchases take the free skill-loot path.
        shopPanel_Params.isFromSkillLoot = true;
        Init();
        switch (type)
        {
            case upgradeType.Passive:
                StartCoroutine(GoToPassive());
                break;
            case upgradeType.Attack:
                StartCoroutine(GoToBasic());
                break;
            case upgradeType.Mobility:
                StartCoroutine(GoToMobility());
                break;
        }
        // These run after the GoTo… coroutine's first synchronous part, so they override any exit
        // button it showed; the player leaves only through the loot confirmation.
        SetResumeButton(false);
        SetBackButton(false);
        SetBackToPauseButton(false);

        buttonParams.buttonContainer.SetActive(false);
    }

    /// <summary>
    /// Rasimov can always buy. Combined upgrade types pass if any one of their trees has an
    /// affordable purchasable point; for example PassiveMobility with only a cheap mobility point
    /// gives true. Unlisted values give false.
    /// </summary>
    private bool CanBuySomething(upgradeType upgrade)
    {
        if (scr_GOList.Instance.currentCharacter == CharacterEnum.Rasimov)
            return true;

        switch (upgrade)
        {
            case upgradeType.Passive:
                return CanBuyPassive();

            case upgradeType.Attack:
                return CanBuyAttack();

            case upgradeType.Mobility:
                return CanBuyMobility();

            case upgradeType.PassiveAttack:
                return CanBuyPassive() || CanBuyAttack();

            case upgradeType.PassiveMobility:
                return CanBuyPassive() || CanBuyMobility();

            case upgradeType.MobilityAttack:
                return CanBuyAttack() || CanBuyMobility();

            case upgradeType.All:
                return CanBuyPassive() || CanBuyAttack() || CanBuyMobility();

            default:
                return false;
        }
    }

    /// <summary>
    /// True when at least one skill point is Purchasable and HaveEnoughResources passes; it scans
    /// the whole tree and stops at the first match. CanBuyAttack and CanBuyMobility work the same
    /// way on their trees.
    /// </summary>
    public bool CanBuyPassive()
    {
        for (int i = 0; i < _PassiveTree.skillPoints.Length; i++)
        {
            if (_PassiveTree.skillPoints[i]._MyPower.currentStatus == aptitudeStateEnum.Purchasable &&
                _PassiveTree.skillPoints[i].HaveEnoughResources())
                return true;
        }
        return false;
    }

    public bool CanBuyAttack()
    {
        for (int i = 0; i < _BasicTree.skillPoints.Length; i++)
        {
            if (_BasicTree.skillPoints[i]._MyPower.currentStatus == aptitudeStateEnum.Purchasable &&
                _BasicTree.skillPoints[i].HaveEnoughResources())
                return true;
        }
        return false;
    }

    public bool CanBuyMobility()
    {
        for (int i = 0; i < _MobilityTree.skillPoints.Length; i++)
        {
            if (_MobilityTree.skillPoints[i]._MyPower.currentStatus == aptitudeStateEnum.Purchasable &&
                _MobilityTree.skillPoints[i].HaveEnoughResources())
                return true;
        }
        return false;
    }

    public void ClickOnButtonUp()
    {
        LoF_AudioUtilities.PlaySFX(LoF_AudioManager.Instance.uiSFX.menuButton, false);
        // Up moves to the next relic in the owned list; ClickOnButtonDown moves to the previous
        // one. Both wrap around in SwitchRelic.
        SwitchRelic(true);
    }

    public void ClickOnButtonDown()
    {
        LoF_AudioUtilities.PlaySFX(LoF_AudioManager.Instance.uiSFX.menuButton, false);
        SwitchRelic(false);
    }

    public void SetTrapChoice()
    {
        // Shows the lose panel and starts its tween. The random picks are made before the sections
        // are labelled, because InitSkillsSections only fills sections that are still active.
        losePanel_Params.LoseSkillPanelContainer.SetActive(true);
        _Kit3D_Wrapper.LoseSkillTweenPlayer.SendMessage("OnClick");

        InitRandomSkills();
        InitSkillsSections();
    }

    public void FinishTrap()
    {
        // The room no longer contains an upgrade once the trap resolves, and the state is saved at
        // once. A _RoomConfig cleared by InitRandomSkills skips this.
        if (_RoomConfig != null && !_RoomConfig.Equals(default(scr_RoomConfig)))
        {
            _RoomConfig.containUpgrade = false;
            scr_SaveManager.instance.SaveCurrentState();
        }

        CloseConfirmation();
    }

    /// <summary>
    /// Labels each active trap section from the power and category that InitRandomSkills assigned.
    /// Sections it deactivated are skipped.
    /// </summary>
    private void InitSkillsSections()
    {
        for (int i = 0; i < losePanel_Params.skillsSections.Count; i++)
        {
            scr_Power skill = losePanel_Params.skillsSections[i].skill;
            if (losePanel_Params.skillsSections[i].gameObject.activeInHierarchy)
            {
                switch (losePanel_Params.skillsSections[i].skillType)
                {
                    case aptitudeCategoryEnum.Passive:
                        // The icon sprite name is a category prefix plus the power's internalName,
                        // and each category takes its active colour from ui2D_Params.
                        losePanel_Params.skillsSections[i].skillIcon.spriteName = "TalentMan_Passives_" + skill.internalName;
                        losePanel_Params.skillsSections[i].skillIcon.color = ui2D_Params.passiveColor.activeColor;
                        break;
                    case aptitudeCategoryEnum.BasicAttack:
                        losePanel_Params.skillsSections[i].skillIcon.spriteName = "TalentMan_Basics_" + skill.internalName;
                        losePanel_Params.skillsSections[i].skillIcon.color = ui2D_Params.basicAttackColor.activeColor;
                        break;
                    case aptitudeCategoryEnum.Mobility:
                        losePanel_Params.skillsSections[i].skillIcon.spriteName = "TalentMan_Mobility_" + skill.internalName;
                        losePanel_Params.skillsSections[i].skillIcon.color = ui2D_Params.mobilityColor.activeColor;
                        break;
                }

                losePanel_Params.skillsSections[i].skillNameLabel.text = skill.GetLocalizedName();
                losePanel_Params.skillsSections[i].skillDescriptionLabel.text = skill.GetLocalizedDescription();
            }
        }
    }

    /// <summary>
    /// Builds the pool of losable skills from all three trees, then fills up to one section per
    /// pool entry with a random pick without replacement.
    /// </summary>
    private void InitRandomSkills()
    {
        scr_SkillPoint[] mobs = _MobilityTree.skillPoints;
        scr_SkillPoint[] skills = _PassiveTree.skillPoints;
        scr_SkillPoint[] attacks = _BasicTree.skillPoints;

        List<scr_SkillPoint> loseableSkills = new List<scr_SkillPoint>();
        GetLoseableSkill(mobs, ref loseableSkills);
        GetLoseableSkill(skills, ref loseableSkills);
        GetLoseableSkill(attacks, ref loseableSkills);

        if (losePanel_Params.debugLosableSkillList)
        {
            for (int i = 0; i < loseableSkills.Count; i++)
            {
                Debug.Log(loseableSkills[i].powerInternalName);
            }
        }

        // For example, with 3 sections and 2 losable skills, trapCount is 2; sections 0 and 1 get
        // skills and section 2 is hidden below.
        int trapCount = Mathf.Min(losePanel_Params.skillsSections.Count, loseableSkills.Count);
        // With no losable skill the room config is dropped, so FinishTrap saves nothing, and every
        // section is hidden.
        if (trapCount <= 0)
        {
            _RoomConfig = null;
        }

        scr_Power power = null;
        aptitudeCategoryEnum category;
        int randIndex = -1;
        for (int i = 0; i < trapCount; i++)
        {
            if (loseableSkills.Count <= 0)
            {
                trapCount = i;
                break; // fallback
            }
            // Random.Range with ints excludes the upper bound, so randIndex is always a valid
            // index. Removing the entry keeps the same skill from being offered twice.
            randIndex = Random.Range(0, loseableSkills.Count);
            power = loseableSkills[randIndex]._MyPower;
            category = loseableSkills[randIndex].upgradeType;
            loseableSkills.Remove(loseableSkills[randIndex]);

            losePanel_Params.skillsSections[i].skill = power;
            losePanel_Params.skillsSections[i].skillType = category;

            // Each section remembers the avatar's power manager for its category, so the chosen
            // skill can be removed from the right manager.
            switch (category)
            {
                case aptitudeCategoryEnum.Passive:
                    losePanel_Params.skillsSections[i].powerManagerRef = scr_GOList.Instance.GetCurrentAvatarScript().passive;
                    break;
                case aptitudeCategoryEnum.BasicAttack:
                    losePanel_Params.skillsSections[i].powerManagerRef = scr_GOList.Instance.GetCurrentAvatarScript().attack;
                    break;
                case aptitudeCategoryEnum.Mobility:
                    losePanel_Params.skillsSections[i].powerManagerRef = scr_GOList.Instance.GetCurrentAvatarScript().mobility;
                    break;
            }
        }
        // Deactivate skill panels without skill (in case there are not enough SkillsToLose)
        for (int i = losePanel_Params.skillsSections.Count - 1; i >= trapCount; i--)
        {
            // Walks from the last section down to trapCount; for example, 3 sections and trapCount
            // 1 hides sections 2 and 1.
            losePanel_Params.skillsSections[i].gameObject.SetActive(false);
        }
        // Repositions the table after hiding sections so the remaining ones close the gaps.
        losePanel_Params.table.Reposition();
    }

    /// <summary>
    /// Adds to listTo every Active skill point of listFrom that no Active skill point names as its
    /// previous skill. For example, if A is active and B, whose previous point is A, is also
    /// active, A is kept out and B can be added.
    /// </summary>
    private void GetLoseableSkill(scr_SkillPoint[] listFrom, ref List<scr_SkillPoint> listTo)
    {
        bool skip = false;

        for (int i = 0; i < listFrom.Length; i++)
        {
            skip = false;
            // Only skills the player owns can be lost; other states are skipped before the child
            // scan.
            if (listFrom[i]._MyPower.currentStatus == aptitudeStateEnum.Active)
            {
                if (losePanel_Params.debugUnlosableSkills)
                {
                    Debug.Log("possible target:" + listFrom[i].powerInternalName);
                }

                // The inner scan compares previous-skill names, not references, and stops at the
                // first active child it finds.
                for (int j = 0; j < listFrom.Length; j++)
                {
                    if (losePanel_Params.debugUnlosableSkills)
                    {
                        StringBuilder message = new StringBuilder();
                        message.Append(listFrom[j].powerInternalName + " has prevSkill:" + (listFrom[j].parameters.myPreviousSkillPoint != null));
                        message.Append("\n");
                        if (listFrom[j].parameters.myPreviousSkillPoint != null)
                        {
                            message.Append("PrevSkill is:" + listFrom[j].parameters.myPreviousSkillPoint.powerInternalName + ", is it same as target?" +
                                           (listFrom[j].parameters.myPreviousSkillPoint.powerInternalName == listFrom[i].powerInternalName));
                            message.Append("\n");
                            if (listFrom[j].parameters.myPreviousSkillPoint.powerInternalName == listFrom[i].powerInternalName)
                            {
                                message.Append("that child is:" + listFrom[j]._MyPower.currentStatus.ToString());
                                if (listFrom[j]._MyPower.currentStatus == aptitudeStateEnum.Active)
                                {
                                    message.Append("\n");
                                    message.Append("So this is unlosable");
                                }
                            }
                        }

                        Debug.Log(message.ToString());
                    }

                    // A skill with an active child is kept so the chain of owned skills stays
                    // unbroken.
                    if (listFrom[j].parameters.myPreviousSkillPoint != null && listFrom[j].parameters.myPreviousSkillPoint.powerInternalName ==
                        listFrom[i].powerInternalName &&
                        listFrom[j]._MyPower.currentStatus == aptitudeStateEnum.Active)
                    {
                        skip = true;
                        break;
                    }
                }
                if (!skip)
                {
                    listTo.Add(listFrom[i]);
                }
            }
        }
    }

    /// <summary>
    /// Hides the circle and frame FX of all four main buttons while a section is shown;
    /// ShowMainTreeButtons turns them back on.
    /// </summary>
    public void HideMainTreeButtons()
    {
        //Buttons Around
        buttonParams.mainTreeButton.basicButtonCircleFX.SetActive(false);
        buttonParams.mainTreeButton.passiveButtonCircleFX.SetActive(false);
        buttonParams.mainTreeButton.mobilityButtonCircleFX.SetActive(false);
        buttonParams.mainTreeButton.relicButtonCircleFX.SetActive(false);

        //Buttons frames
        buttonParams.mainTreeButton.basicFrameFX.SetActive(false);
        buttonParams.mainTreeButton.passiveFrameFX.SetActive(false);
        buttonParams.mainTreeButton.mobilityFrameFX.SetActive(false);
        buttonParams.mainTreeButton.relicFrameFX.SetActive(false);
    }

    public void ShowMainTreeButtons()
    {
        //Buttons Around
        buttonParams.mainTreeButton.basicButtonCircleFX.SetActive(true);
        buttonParams.mainTreeButton.passiveButtonCircleFX.SetActive(true);
        buttonParams.mainTreeButton.mobilityButtonCircleFX.SetActive(true);
        buttonParams.mainTreeButton.relicButtonCircleFX.SetActive(true);

        //Buttons frames
        buttonParams.mainTreeButton.basicFrameFX.SetActive(true);
        buttonParams.mainTreeButton.passiveFrameFX.SetActive(true);
        buttonParams.mainTreeButton.mobilityFrameFX.SetActive(true);
        buttonParams.mainTreeButton.relicFrameFX.SetActive(true);

        // Makes the main buttons clickable again. For a card visit it then re-applies the room's
        // restrictions, because the lines above lit every button's FX.
        SetMainTreeButtonCollider(true);

        if (shopPanel_Params.isFromCard)
            SetTreebuttonsStates(_RoomConfig.upgrade, _RoomConfig.isTrap);

        //Selection
        UICamera.Notify(UICamera.selectedObject, "OnHover", true);
    }

    /// <summary>
    /// A trap disables all four buttons. Otherwise each upgrade type enables its trees, always
    /// keeps the relic button off, and picks a default selection.
    /// </summary>
    private void SetTreebuttonsStates(upgradeType upgrade, bool isTrap)
    {
        if (isTrap)
        {
            EnableBasicButton(false);
            EnableMobilityButton(false);
            EnableRelicButton(false);
            EnablePassiveButton(false);
            return;
        }

        // The default selection goes to basic whenever basic is offered, then passive, then
        // mobility; for example PassiveMobility selects passive. Only the first call on an
        // instance takes effect, through _DefaultSet.
        switch (upgrade)
        {
            case upgradeType.Passive:
                SetPassiveAsDefaultSelected();
                EnableBasicButton(false);
                EnableMobilityButton(false);
                EnableRelicButton(false);
                EnablePassiveButton(true);
                break;

            case upgradeType.Attack:
                SetBasicAsDefaultSelected();
                EnableMobilityButton(false);
                EnableRelicButton(false);
                EnablePassiveButton(false);
                EnableBasicButton(true);
                break;

            case upgradeType.Mobility:
                SetMobilityAsDefaultSelected();
                EnableBasicButton(false);
                EnableRelicButton(false);
                EnablePassiveButton(false);
                EnableMobilityButton(true);
                break;

            case upgradeType.PassiveAttack:
                SetBasicAsDefaultSelected();
                EnableMobilityButton(false);
                EnableRelicButton(false);
                EnablePassiveButton(true);
                EnableBasicButton(true);
                break;

            case upgradeType.PassiveMobility:
                SetPassiveAsDefaultSelected();
                EnableBasicButton(false);
                EnableRelicButton(false);
                EnableMobilityButton(true);
                EnablePassiveButton(true);
                break;

            case upgradeType.MobilityAttack:
                SetBasicAsDefaultSelected();
                EnableRelicButton(false);
                EnablePassiveButton(false);
                EnableMobilityButton(true);
                EnableBasicButton(true);
                break;

            case upgradeType.All:
                SetBasicAsDefaultSelected();
                EnableRelicButton(false);
                EnableMobilityButton(true);
                EnablePassiveButton(true);
                EnableBasicButton(true);
                break;
        }
    }

    private void DisableAllTreeButtons()
    {
        EnableRelicButton(false);
        EnableMobilityButton(false);
        EnablePassiveButton(false);
        EnableBasicButton(false);
    }

    private void ResetTreeButtonsStates()
    {
        // The relic button is hidden during combat; the tree buttons are always re-enabled.
        EnableRelicButton(!scr_GOList.Instance.GetCurrentAvatarScript().IsInCombat());
        EnableMobilityButton(true);
        EnablePassiveButton(true);
        EnableBasicButton(true);
    }

    /// <summary>
    /// Shows or hides the not-enough-mana panel. Hiding it also turns the three tree buttons off
    /// and on, which refreshes them the same way the navigation refresh does.
    /// </summary>
    public void SetWarning(bool active = false)
    {
        buttonParams.notEnoughManaWarningPanel.SetActive(active);

        if (!active)
        {
            buttonParams.mainTreeButton.mobilityButton.gameObject.SetActive(false);
            buttonParams.mainTreeButton.basicButton.gameObject.SetActive(false);
            buttonParams.mainTreeButton.passiveButton.gameObject.SetActive(false);
            buttonParams.mainTreeButton.mobilityButton.gameObject.SetActive(true);
            buttonParams.mainTreeButton.basicButton.gameObject.SetActive(true);
            buttonParams.mainTreeButton.passiveButton.gameObject.SetActive(true);
        }
    }

    public void SetPassiveAsDefaultSelected()
    {
        // Returns early after the first default has been set, so a later altar or pause call
        // cannot move the initial focus.
        if (_DefaultSet)
            return;

        _DefaultSet = true;
        //is not enough to simply change the startsSelected value. we need to refresh controller
        buttonParams.mainTreeButton.passiveButton_Navigation.startsSelected = true;
        buttonParams.mainTreeButton.basicButton_Navigation.startsSelected = false;
        buttonParams.mainTreeButton.mobilityButton_Navigation.startsSelected = false;


        buttonParams.mainTreeButton.passiveButton_Navigation.gameObject.SetActive(false);
        buttonParams.mainTreeButton.passiveButton_Navigation.gameObject.SetActive(true);
    }

    public void SetBasicAsDefaultSelected()
    {
        if (_DefaultSet)
            return;

        _DefaultSet = true;
        //is not enough to simply change the startsSelected value. we need to refresh controller
        buttonParams.mainTreeButton.passiveButton_Navigation.startsSelected = false;
        buttonParams.mainTreeButton.basicButton_Navigation.startsSelected = true;
        buttonParams.mainTreeButton.mobilityButton_Navigation.startsSelected = false;

        buttonParams.mainTreeButton.basicButton_Navigation.gameObject.SetActive(false);
        buttonParams.mainTreeButton.basicButton_Navigation.gameObject.SetActive(true);
    }

    public void SetMobilityAsDefaultSelected()
    {
        if (_DefaultSet)
            return;

        _DefaultSet = true;
        //is not enough to simply change the startsSelected value. we need to refresh controller
        buttonParams.mainTreeButton.passiveButton_Navigation.startsSelected = false;
        buttonParams.mainTreeButton.basicButton_Navigation.startsSelected = false;
        buttonParams.mainTreeButton.mobilityButton_Navigation.startsSelected = true;

        buttonParams.mainTreeButton.mobilityButton_Navigation.gameObject.SetActive(false);
        buttonParams.mainTreeButton.mobilityButton_Navigation.gameObject.SetActive(true);
    }

    /// <summary>
    /// A disabled button stays visible at 0.4 alpha without its circle FX, and its controller dummy
    /// is activated in its place. EnableMobilityButton and EnableBasicButton work the same way.
    /// </summary>
    public void EnablePassiveButton(bool active)
    {
        buttonParams.mainTreeButton.passiveButton.isEnabled = active;
        buttonParams.mainTreeButton.passiveButton_FrameBox.alpha = active ? 1.0f : 0.4f;
        buttonParams.mainTreeButton.passiveButton_FullIcon.alpha = active ? 1.0f : 0.4f;
        buttonParams.mainTreeButton.passiveButtonCircleFX.SetActive(active);
        buttonParams.mainTreeButton.passiveButton_DummyForController.SetActive(!active);
    }

    public void EnableMobilityButton(bool active)
    {
        buttonParams.mainTreeButton.mobilityButton.isEnabled = active;
        buttonParams.mainTreeButton.mobilityButton_FrameBox.alpha = active ? 1.0f : 0.4f;
        buttonParams.mainTreeButton.mobilityButton_FullIcon.alpha = active ? 1.0f : 0.4f;
        buttonParams.mainTreeButton.mobilityButtonCircleFX.SetActive(active);
        buttonParams.mainTreeButton.mobilityButton_DummyForController.SetActive(!active);
    }

    public void EnableBasicButton(bool active)
    {
        buttonParams.mainTreeButton.basicButton.isEnabled = active;
        buttonParams.mainTreeButton.basicButton_FrameBox.alpha = active ? 1.0f : 0.4f;
        buttonParams.mainTreeButton.basicButton_FullIcon.alpha = active ? 1.0f : 0.4f;
        buttonParams.mainTreeButton.basicButtonCircleFX.SetActive(active);
        buttonParams.mainTreeButton.basicButton_DummyForController.SetActive(!active);
    }

    /// <summary>
    /// The relic button is hidden outright rather than dimmed, and it has no controller dummy.
    /// </summary>
    public void EnableRelicButton(bool active)
    {
        buttonParams.mainTreeButton.relicButton.gameObject.SetActive(active);
        buttonParams.mainTreeButton.relicButtonCircleFX.SetActive(active);
    }

    /// <summary>
    /// Public wrapper so that other objects can hide the back button through the private
    /// SetBackButton.
    /// </summary>
    public void SetBackButtonOff()
    {
        SetBackButton(false);
    }

    /// <summary>
    /// Switches between the two exit styles. Inside a section the back-to-main button shows and the
    /// resume button answers MenuPause. On the full tree the back-to-pause button shows unless the
    /// tree came from a card or skill loot, and resume answers MenuCancel.
    /// </summary>
    private void SetBackButton(bool enable)
    {
        buttonParams.backToMainTreeButton.gameObject.SetActive(enable);

        if (enable)
        {
            SetBackToPauseButton(false);
            buttonParams.buttonResume.GetComponent<scr_UIKeyBindingRewired>().rewiredAction = ActionType.MenuPause;
        }
        else
        {
            SetBackToPauseButton(!shopPanel_Params.isFromCard && !shopPanel_Params.isFromSkillLoot);
            buttonParams.buttonResume.GetComponent<scr_UIKeyBindingRewired>().rewiredAction = ActionType.MenuCancel;
        }
    }

    private void SetBackToPauseButton(bool enable)
    {
        buttonParams.buttonBackToPause.SetActive(enable);
    }

    private void SetResumeButton(bool enable)
    {
        resumeButton.SetActive(enable);
    }

    private void SetControllerAcceptButton(bool enable)
    {
        buttonParams.controllerAcceptButton.SetActive(enable);
    }

    private IEnumerator SetPremiumButtonCo(bool enable)
    {
        yield break;
    }

    /// <summary>
    /// Turns off both the colliders and the button components of the four main buttons, so neither
    /// mouse nor navigation can trigger them while a section is open.
    /// </summary>
    private void SetMainTreeButtonCollider(bool enable)
    {
        buttonParams.mainTreeButton.passiveButton.GetComponent<Collider>().enabled = enable;
        buttonParams.mainTreeButton.basicButton.GetComponent<Collider>().enabled = enable;
        buttonParams.mainTreeButton.mobilityButton.GetComponent<Collider>().enabled = enable;
        buttonParams.mainTreeButton.relicButton.GetComponent<Collider>().enabled = enable;
        buttonParams.mainTreeButton.passiveButton.enabled = enable;
        buttonParams.mainTreeButton.basicButton.enabled = enable;
        buttonParams.mainTreeButton.mobilityButton.enabled = enable;
        buttonParams.mainTreeButton.relicButton.enabled = enable;
    }

    /// <summary>
    /// Enables colliders only in the tree matching displayedSection. In FullTree or Relic no tree
    /// matches, so all skill points become unclickable.
    /// </summary>
    private void SetSkillPointCollider()
    {
        Collider[] collidersFromPassive = ui2D_Params.passiveTreePanel.GetComponentsInChildren<Collider>();
        foreach (Collider col in collidersFromPassive)
        {
            col.enabled = talentMan_Params.displayedSection == TalentTree_SectionEnum.Passive;
        }

        Collider[] collidersFromAttack = ui2D_Params.basicsTreePanel.GetComponentsInChildren<Collider>();
        foreach (Collider col in collidersFromAttack)
        {
            col.enabled = talentMan_Params.displayedSection == TalentTree_SectionEnum.Basicattack;
        }

        Collider[] collidersFromMobitity = ui2D_Params.mobilityTreePanel.GetComponentsInChildren<Collider>();
        foreach (Collider col in collidersFromMobitity)
        {
            col.enabled = talentMan_Params.displayedSection == TalentTree_SectionEnum.Mobility;
        }

        // The auto-click navigators follow the same rule, so controller navigation only reaches
        // points in the open tree.
        scr_UIKeyNavigationAutoClick[] navFromPassive = ui2D_Params.passiveTreePanel.GetComponentsInChildren<scr_UIKeyNavigationAutoClick>();
        foreach (scr_UIKeyNavigationAutoClick nav in navFromPassive)
        {
            nav.enabled = talentMan_Params.displayedSection == TalentTree_SectionEnum.Passive;
        }

        scr_UIKeyNavigationAutoClick[] navFromAttack = ui2D_Params.basicsTreePanel.GetComponentsInChildren<scr_UIKeyNavigationAutoClick>();
        foreach (scr_UIKeyNavigationAutoClick nav in navFromAttack)
        {
            nav.enabled = talentMan_Params.displayedSection == TalentTree_SectionEnum.Basicattack;
        }

        scr_UIKeyNavigationAutoClick[] navFromMobility = ui2D_Params.mobilityTreePanel.GetComponentsInChildren<scr_UIKeyNavigationAutoClick>();
        foreach (scr_UIKeyNavigationAutoClick nav in navFromMobility)
        {
            nav.enabled = talentMan_Params.displayedSection == TalentTree_SectionEnum.Mobility;
        }
    }

    /// <summary>
    /// The room light is tinted per section and set back to white on the full tree.
    /// </summary>
    private void SetLight(Color colorToSet)
    {
        _Kit3D_Wrapper.mainLight.color = colorToSet;
    }

    /// <summary>
    /// Picks the point to preselect. The Jump power goes first in tester builds. Otherwise the
    /// costliest affordable purchasable point with no previous point or an active one is chosen,
    /// then the cheapest purchasable point, then the first point. For example, purchasable prices
    /// 3, 5 and 8 with 6 mana pick 5; with 2 mana they pick 3. An empty tree throws.
    /// </summary>
    private scr_SkillPoint ChoosePowerToDisplay(UISkillTree tree)
    {
        scr_SkillPoint priorityDisplay = null;
        scr_SkillPoint lowPriceDisplay = null;
        scr_SkillPoint highPriceDisplay = null;

        foreach (scr_SkillPoint skill in tree.skillPoints)
        {
            // Jump is recorded in any tree that contains it, but it is only used for tester
            // builds.
            if (skill._MyPower.internalName == "Jump")
            {
                priorityDisplay = skill;
            }

            if (skill._MyPower.currentStatus == aptitudeStateEnum.Purchasable)
            {
                int price = skill._MyPower.GetPrice();

                // The cheapest candidate ignores affordability and prerequisites, so it can still
                // show a point the player cannot buy yet.
                if (lowPriceDisplay == null || price < lowPriceDisplay._MyPower.GetPrice())
                {
                    lowPriceDisplay = skill;
                }

                // The Unity object test treats a missing previous skill point as no prerequisite.
                if (skill.HaveEnoughResources() && (!skill.parameters.myPreviousSkillPoint || skill.parameters.myPreviousSkillPoint._MyPower.IsActive))
                {
                    if (highPriceDisplay == null || price > highPriceDisplay._MyPower.GetPrice())
                    {
                        highPriceDisplay = skill;
                    }
                }
            }
        }

        // Tester builds show Jump whenever the tree has it, ahead of the price-based choices.
        if (scr_GameManager.Instance.buildType == buildTypeEnum.Tester && priorityDisplay)
        {
            return priorityDisplay;
        }
        else if (highPriceDisplay)
        {
            return highPriceDisplay;
        }
        else if (lowPriceDisplay)
        {
            return lowPriceDisplay;
        }
        else
        {
            // Fallback when nothing is purchasable. It assumes the tree has at least one skill
            // point.
            return tree.skillPoints[0];
        }
    }

	/// <summary>
	/// Fills the shop panel for one skill point and remembers it for purchase. Card visits show
	/// prices and buy buttons; other visits only show lock or find-altar hints. Tutorial overrides
	/// run last.
	/// </summary>
	public void DisplayThisPowerInShop(scr_SkillPoint skillpoint)
	{
		_MyDisplayedSkillpoint = skillpoint;
		scr_Power powerToPreview = skillpoint._MyPower;

		//The States of the Tree Buttons are set when we access the tree, so no need to reset them here.

		switch (skillpoint.upgradeType)
		{
			// The panel title names the point's category; any category other than the three trees
			// gets the relic title.
			case aptitudeCategoryEnum.BasicAttack:
				shopPanel_Params.shopScript.powerTreeTitle.text = Localization.Get("BasicTypeName");
				break;
			case aptitudeCategoryEnum.Mobility:
				shopPanel_Params.shopScript.powerTreeTitle.text = Localization.Get("MobilityTypeName");
				break;
			case aptitudeCategoryEnum.Passive:
				shopPanel_Params.shopScript.powerTreeTitle.text = Localization.Get("PassiveTypeName");
				break;
			default:
				shopPanel_Params.shopScript.powerTreeTitle.text = Localization.Get("RelicTypeName");
				break;
		}

		// Resets the slashed price and shows the upgrade button before the branches below decide
		// their final state.
		shopPanel_Params.shopScript.slashedPriceContainer.SetActive(false);
		shopPanel_Params.shopScript.upgradeButton.gameObject.SetActive(true);
		if (!shopPanel_Params.isDisplayed)
			shopPanel_Params.shopPanelContainer.SetActive(true);

		shopPanel_Params.isDisplayed = true;

		shopPanel_Params.shopScript.powerNameLabel.text = powerToPreview.GetLocalizedName();
		shopPanel_Params.shopScript.powerDefinitionLabel.text = powerToPreview.GetLocalizedDescription();
		shopPanel_Params.shopScript.powerNarrationLabel.text = powerToPreview.GetLocalizedNarration();

		// Card visits can buy. A locked point, or one whose previous point is not active, hides
		// every price and button; the unlock hint shows only for Locked.
		if (shopPanel_Params.isFromCard)
		{
			if (skillpoint._MyPower.currentStatus == aptitudeStateEnum.Locked
			    || (skillpoint.parameters.myPreviousSkillPoint && !skillpoint.parameters.myPreviousSkillPoint._MyPower.IsActive))
			{
				shopPanel_Params.shopScript.powerPriceLabel.gameObject.SetActive(false);
				shopPanel_Params.shopScript.powerPriceManaSprite.gameObject.SetActive(false);
				shopPanel_Params.shopScript.powerPriceHealthSprite.gameObject.SetActive(false);
				shopPanel_Params.shopScript.playerCurrentCurrencyLabel.gameObject.SetActive(false);
				shopPanel_Params.shopScript.upgradeButton.gameObject.SetActive(false);
				shopPanel_Params.shopScript.upgradeButtonDesactivated.gameObject.SetActive(false);
				shopPanel_Params.shopScript.freeUpgradeButton.gameObject.SetActive(false);
				shopPanel_Params.shopScript.slashPrice.SetActive(false);
				shopPanel_Params.shopScript.findAltarLabel.gameObject.SetActive(false);
				shopPanel_Params.shopScript.unlockByAnotherPowerLabel.gameObject.SetActive(skillpoint._MyPower.currentStatus == aptitudeStateEnum.Locked);

				if (skillpoint._MyPower.currentStatus == aptitudeStateEnum.Locked)
				{
					var reqChar = skillpoint._MyPower.unlockedBy;
                    // The unlock hint fills the localized format with the mission count for the
                    // required character and level, and that character's localized name.
                    string text = string.Format(Localization.Get("UnlockByCompleting"), scr_Player.Instance.GetMissionCountToReach(reqChar.character, reqChar.level),
						Localization.Get("Character_" + (int)reqChar.character));
					shopPanel_Params.shopScript.unlockByAnotherPowerLabel.text = text;
					shopPanel_Params.shopScript.lockIcon.SetActive(true);
				}
				else
				{
					shopPanel_Params.shopScript.lockIcon.SetActive(false);
				}
			}
			else
			{
				// With an active passive discount the full price is shown slashed and the current
				// price takes the discount colour.
				int nonDiscountedPrice = powerToPreview.GetNonDiscountedPrice();
				if (scr_PowerInfoManager.instance.passive.discount.IsAffectingPrices)
				{
					shopPanel_Params.shopScript.slashedPriceContainer.SetActive(true);
					shopPanel_Params.shopScript.slashedPriceLabel.text = nonDiscountedPrice.ToString();
					shopPanel_Params.shopScript.powerPriceLabel.color = shopPanel_Params.shopScript.discountedPriceColor;
				}
				else
				{
					shopPanel_Params.shopScript.powerPriceLabel.color = shopPanel_Params.shopScript.originalPriceColor;
				}

				shopPanel_Params.shopScript.powerPriceLabel.text = powerToPreview.GetPrice().ToString();
				shopPanel_Params.shopScript.powerPriceLabel.MarkAsChanged();
				// Price, currency and the mana or health icon hide once the power is active.
				// CostHealth chooses which icon shows.
				shopPanel_Params.shopScript.powerPriceLabel.gameObject.SetActive(!_MyDisplayedSkillpoint._MyPower.IsActive);
				shopPanel_Params.shopScript.powerPriceManaSprite.gameObject.SetActive(!_MyDisplayedSkillpoint._MyPower.IsActive && !_MyDisplayedSkillpoint.CostHealth);
				shopPanel_Params.shopScript.powerPriceHealthSprite.gameObject.SetActive(!_MyDisplayedSkillpoint._MyPower.IsActive && _MyDisplayedSkillpoint.CostHealth);
				// isRasimov mirrors the altar's gold flag. A gold altar replaces the paid button
				// with the free one and slashes the price.
				var isRasimov = shopPanel_Params.isGold;
			
				// Health-paid powers show current over maximum health; mana-paid powers show the
				// current mana alone.
				if(_MyDisplayedSkillpoint.CostHealth)
				{
					shopPanel_Params.shopScript.playerCurrentCurrencyLabel.text = Localization.Get("TalentTree_CurrentMana") + " " +scr_ResourceManager.Instance.GetResource(resourceType.Health) + "/" + scr_GOList.Instance.GetCurrentAvatarScript().MaxHealth;
				}
				else
				{
					shopPanel_Params.shopScript.playerCurrentCurrencyLabel.text = Localization.Get("TalentTree_CurrentMana") + " " + scr_ResourceManager.Instance.GetResource(resourceType.Mana);
				}
				// The currency label turns to the poor colour only when the player cannot pay and
				// the gold flag is off.
				if (_MyDisplayedSkillpoint.HaveEnoughResources() || isRasimov)
				{
					shopPanel_Params.shopScript.playerCurrentCurrencyLabel.color = shopPanel_Params.shopScript.currentManaColor;
				}
				else
				{
					shopPanel_Params.shopScript.playerCurrentCurrencyLabel.color = shopPanel_Params.shopScript.currentManaPoorColor;
				}

				shopPanel_Params.shopScript.playerCurrentCurrencyLabel.MarkAsChanged();
				shopPanel_Params.shopScript.playerCurrentCurrencyLabel.gameObject.SetActive(!_MyDisplayedSkillpoint._MyPower.IsActive);

				// The paid button is live only when affordable, not yet active and not on a gold
				// altar. The greyed button covers the unaffordable case, and the free button
				// covers the gold case.
				bool buyEnable = _MyDisplayedSkillpoint.HaveEnoughResources() && !_MyDisplayedSkillpoint._MyPower.IsActive && !isRasimov;
				shopPanel_Params.shopScript.upgradeButton.gameObject.SetActive(buyEnable);
				shopPanel_Params.shopScript.upgradeButtonDesactivated.gameObject.SetActive(!buyEnable && !_MyDisplayedSkillpoint._MyPower.IsActive && !isRasimov);
                shopPanel_Params.shopScript.freeUpgradeButton.gameObject.SetActive(isRasimov && !_MyDisplayedSkillpoint._MyPower.IsActive);
				shopPanel_Params.shopScript.alreadyUsedLabel.gameObject.SetActive(_MyDisplayedSkillpoint._MyPower.IsActive);
				shopPanel_Params.shopScript.slashPrice.SetActive(isRasimov && !_MyDisplayedSkillpoint._MyPower.IsActive);
				shopPanel_Params.shopScript.unlockByAnotherPowerLabel.gameObject.SetActive(false);
				shopPanel_Params.shopScript.lockIcon.SetActive(false);
			}

			shopPanel_Params.shopScript.findAltarLabel.gameObject.SetActive(false);
		}
		else
		{
			// Browse mode hides every price and buy control. A locked point gets the unlock hint;
			// any other point gets either the find-altar hint or, if active, the already-used
			// label.
			shopPanel_Params.shopScript.powerPriceLabel.gameObject.SetActive(false);
			shopPanel_Params.shopScript.powerPriceManaSprite.gameObject.SetActive(false);
			shopPanel_Params.shopScript.powerPriceHealthSprite.gameObject.SetActive(false);
			shopPanel_Params.shopScript.playerCurrentCurrencyLabel.gameObject.SetActive(false);
			shopPanel_Params.shopScript.upgradeButton.gameObject.SetActive(false);
			shopPanel_Params.shopScript.slashPrice.SetActive(false);
			shopPanel_Params.shopScript.upgradeButtonDesactivated.gameObject.SetActive(false);
			shopPanel_Params.shopScript.freeUpgradeButton.gameObject.SetActive(false);

			if (skillpoint._MyPower.currentStatus == aptitudeStateEnum.Locked)
			{
				shopPanel_Params.shopScript.findAltarLabel.gameObject.SetActive(false);
				shopPanel_Params.shopScript.alreadyUsedLabel.gameObject.SetActive(false);
				var reqChar = skillpoint._MyPower.unlockedBy;
                string text = string.Format(Localization.Get("UnlockByCompleting"), scr_Player.Instance.GetMissionCountToReach(reqChar.character, reqChar.level),
					Localization.Get("Character_" + (int)reqChar.character));
				shopPanel_Params.shopScript.unlockByAnotherPowerLabel.gameObject.SetActive(true);
				shopPanel_Params.shopScript.unlockByAnotherPowerLabel.text = text;
				shopPanel_Params.shopScript.lockIcon.SetActive(true);
			}
			else
			{
				shopPanel_Params.shopScript.findAltarLabel.gameObject.SetActive(!_MyDisplayedSkillpoint._MyPower.IsActive);
				shopPanel_Params.shopScript.alreadyUsedLabel.gameObject.SetActive(_MyDisplayedSkillpoint._MyPower.IsActive);
				shopPanel_Params.shopScript.unlockByAnotherPowerLabel.gameObject.SetActive(false);
				shopPanel_Params.shopScript.lockIcon.SetActive(false);
			}
		}
		// Whatever the branches did, the already-used label finally follows the power's active
		// state.
		shopPanel_Params.shopScript.alreadyUsedLabel.gameObject.SetActive(_MyDisplayedSkillpoint._MyPower.IsActive);

		// The cards tutorial hides the hint labels and the free-upgrade controls after everything
		// else has been set.
		if (scr_GameManager.Instance.inTutorial == InTutorialEnum.CardsTutorial)
		{
			shopPanel_Params.shopScript.findAltarLabel.gameObject.SetActive(false);
			shopPanel_Params.shopScript.unlockByAnotherPowerLabel.gameObject.SetActive(false);
			shopPanel_Params.shopScript.freeUpgradeButton.gameObject.SetActive(false);
			shopPanel_Params.shopScript.slashPrice.SetActive(false);
		}
	}

    public void BuyFreeThisPower()
    {
        BuyThisPower(true);
    }

	/// <summary>
	/// Pays for the displayed power and starts DoBuy. A second purchase on an altar whose upgrade
	/// is already bought is refused, and while locked the call does nothing.
	/// </summary>
	public void BuyThisPower(bool free = false)
	{
		if (IsLocked())
			return; // if exit somewhere, don't allow purchase till animation end
        // In card mode this reads _RoomConfig, which ComeFromAltar always sets together with
        // isFromCard.
        if (shopPanel_Params.isFromCard && _RoomConfig.upgradePurchased)
            return;
        
		LockTree();

        // The price is read before anything is paid; DoBuy does not read it again.
        int cost = _MyDisplayedSkillpoint._MyPower.GetPrice();

        // A free purchase from a skill loot goes straight to DoBuy with no cost and no button
        // changes.
        if (free && shopPanel_Params.isFromSkillLoot)
        {
            StartCoroutine(DoBuy());
            return;
        }
        
        // A free altar purchase only hides the free button and the slashed price before buying.
        if(free)
        {
            shopPanel_Params.shopScript.freeUpgradeButton.gameObject.SetActive(false);
			shopPanel_Params.shopScript.slashPrice.SetActive(false);
        }
        else
        {
            // An unaffordable paid purchase plays the invalid sound and releases the lock at once.
            if (!_MyDisplayedSkillpoint.HaveEnoughResources())
            {
                LoF_AudioUtilities.PlaySFX(LoF_AudioManager.Instance.uiSFX.invalidTarget, false);
                UnlockTree();
                return;
            }
        
            // Health-paid powers subtract the cost from health and record the sacrifice stats.
            if (_MyDisplayedSkillpoint.CostHealth)
            {
                scr_ResourceManager.Instance.SetResourceChanges(resourceType.Health, -cost, Vector2.zero, false);
                shopPanel_Params.shopScript.playerCurrentCurrencyLabel.text = "You have " + scr_ResourceManager.Instance.GetResource(resourceType.Health) + "/" +
                                                                              scr_GOList.Instance.GetCurrentAvatarScript().MaxHealth;
                shopPanel_Params.shopScript.playerCurrentCurrencyLabel.MarkAsChanged();
                scr_StatsManager.Instance.AddStat("RasimovSacrifice_HealthSacrificed", cost);
                scr_StatsManager.Instance.SetStat("RasimovSacrifice_LastAmount", cost, StatOverride.KeepNew);
                scr_StatsManager.Instance.AddStat("RasimovSacrifice_Count", 1);
            }
            else
            {
                scr_ResourceManager.Instance.SetResourceChanges(resourceType.Mana, -cost, Vector2.zero, false);
                shopPanel_Params.shopScript.playerCurrentCurrencyLabel.text = "You have " + scr_ResourceManager.Instance.GetResource(resourceType.Mana);
                shopPanel_Params.shopScript.playerCurrentCurrencyLabel.MarkAsChanged();
                // Mana exactly used up counts as exact change; for example 5 mana and a cost of 5
                // leave 0 and add the stat.
                if (scr_GOList.Instance.GetCurrentAvatarScript().mana == 0)
                {
                    scr_StatsManager.Instance.AddStat("ExactChangeSucceded", 1);
                }
            }
        }

		StartCoroutine(DoBuy());
	}

    /// <summary>
    /// Applies the purchase and plays its presentation. It unlocks the children of the bought
    /// point, may change tiers, activates the power, waits for the energy line and the flash, then
    /// saves the room and confirms or closes.
    /// </summary>
    private IEnumerator DoBuy()
    {
        // Only Purchasable or Active powers go through. Any other state plays the invalid sound
        // and ends here.
        if (_MyDisplayedSkillpoint._MyPower.currentStatus != aptitudeStateEnum.Purchasable && _MyDisplayedSkillpoint._MyPower.currentStatus != aptitudeStateEnum.Active)
        {
        	LoF_AudioUtilities.PlaySFX(LoF_AudioManager.Instance.uiSFX.invalidTarget, false);            
            UnlockTree();
            yield break;
        }

        Dictionary<int, SkillNode> skillNodeDict = null;
        UISkillTree currTree = null;
        GameObject energyLineToinstanciate = null;

        // isFirstBought is true only for the first purchase ever made in this category, as tracked
        // by the TalentTreeManager flags set below.
        bool isFirstBought = false;

        switch (_MyDisplayedSkillpoint.upgradeType)
        {
            case aptitudeCategoryEnum.BasicAttack:
                LoF_AudioUtilities.PlaySFX(LoF_AudioManager.Instance.uiSFX.upgradeScreen_BuySkill_Attack, false);
                energyLineToinstanciate = prefabAttackEnergy;
                currTree = _BasicTree;
                skillNodeDict = TalentTreeManager.Instance.newAttackNodeDict;

                if (TalentTreeManager.Instance.hasBoughtAttackSkill == false)
                {
                    TalentTreeManager.Instance.hasBoughtAttackSkill = true;
                    isFirstBought = true;
                }
                break;
            case aptitudeCategoryEnum.Mobility:
                LoF_AudioUtilities.PlaySFX(LoF_AudioManager.Instance.uiSFX.upgradeScreen_BuySkill_Mobility, false);
                energyLineToinstanciate = prefabMobilityEnergy;
                currTree = _MobilityTree;
                skillNodeDict = TalentTreeManager.Instance.newMobilityNodeDict;

                if (TalentTreeManager.Instance.hasBoughtMobilitySkill == false)
                {
                    TalentTreeManager.Instance.hasBoughtMobilitySkill = true;
                    isFirstBought = true;
                }
                break;
            case aptitudeCategoryEnum.Passive:
                LoF_AudioUtilities.PlaySFX(LoF_AudioManager.Instance.uiSFX.upgradeScreen_BuySkill_Passive, false);
                energyLineToinstanciate = prefabPassiveEnergy;
                currTree = _PassiveTree;
                skillNodeDict = TalentTreeManager.Instance.newPassiveNodeDict;

                if (TalentTreeManager.Instance.hasBoughtPassiveSkill == false)
                {
                    TalentTreeManager.Instance.hasBoughtPassiveSkill = true;
                    isFirstBought = true;
                }
                break;
        }

        // currTree stays null for any category other than the three trees, which skips all tree
        // updates.
        if(currTree != null)
        {
            SkillNode currNode = null;
            SkillNode firstNode = null;
            List<SkillNode> potentialSkillsListToRaisePrices = new List<SkillNode>();

            // Finds the node of the bought point by matching internal names and then reads it from
            // the dictionary by the point's id.
            for(int i=0; i<currTree.skillPoints.Length; i++)
            {
                if(currTree.skillPoints[i].powerInternalName == _MyDisplayedSkillpoint.powerInternalName)
                {
                    currNode = skillNodeDict[currTree.skillPoints[i].parameters.id];

                    // Buying a tier-0 power raises every tier-0 power in the other two trees to
                    // tier 1.
                    if(currNode.CurrentPower.tier == 0)
                    {
                        ResetTier0Except(currTree);
                    }
                    // firstNode is the root of the bought point's branch. The code takes the last
                    // entry of parentList as that root, or the node itself when it has no parents.
                    if(isFirstBought)
                    {
                        if (currNode.parentList.Count == 0 )
                        {
                            firstNode = currNode;
                        }
                        else
                        {
                            firstNode = skillNodeDict[currNode.parentList[currNode.parentList.Count - 1]];
                        }
                    }

                    break;
                }
            }

            // Second pass over all points: direct children of the bought point become Purchasable
            // unless they are Unavailable, Locked or already Active.
            for(int i=0; i<currTree.skillPoints.Length; i++)
            {
                currNode = skillNodeDict[currTree.skillPoints[i].parameters.id];

                if (currTree.skillPoints[i].parameters.myPreviousSkillPoint &&
                    currTree.skillPoints[i].parameters.myPreviousSkillPoint.powerInternalName == _MyDisplayedSkillpoint.powerInternalName&&
                    currTree.skillPoints[i]._MyPower.currentStatus != aptitudeStateEnum.Unavailable &&
                    currTree.skillPoints[i]._MyPower.currentStatus != aptitudeStateEnum.Locked &&
                    currTree.skillPoints[i]._MyPower.currentStatus != aptitudeStateEnum.Active)
                {
                    currTree.skillPoints[i]._MyPower.currentStatus = aptitudeStateEnum.Purchasable;
                }
                else if(isFirstBought)
                {
                    // On a first purchase, nodes in other branches, meaning those whose root
                    // differs from firstNode, are collected when CheckIfInFirst2SkillFromBranch
                    // accepts them.
                    if (((currNode.parentList.Count == 0) ? (currNode.id) : (currNode.parentList[currNode.parentList.Count - 1])) != firstNode.id)
                    {
                        if (CheckIfInFirst2SkillFromBranch(skillNodeDict, currNode))
                        {
                            potentialSkillsListToRaisePrices.Add(currNode);
                        }
                    }
                }
            }

            if(isFirstBought)
            {
                // At most the first two collected nodes, in skill-point order, are set to tier 2.
                for(int i=0; i<2 && i<potentialSkillsListToRaisePrices.Count; i++)
                {
                    skillNodeDict[potentialSkillsListToRaisePrices[i].id].CurrentPower.SetTier(2);
                }
            }
        }

        if (_MyDisplayedSkillpoint)
        {
            // Activates the power through its power manager, after the tree updates above.
            _MyDisplayedSkillpoint._PowerManagerRef.SetActive(_MyDisplayedSkillpoint._MyPower);
        }

        if (energyLineToinstanciate != null)
        {
            // Hides the shop, resume and back buttons, then polls each frame until EnergyFinished
            // reports that the energy line has finished.
            _EnergyFinished = false;
            _MyDisplayedSkillpoint.ShowEnergyLine(energyLineToinstanciate, gameObject, "EnergyFinished");
            if (shopPanel_Params.isDisplayed)
            {
                shopPanel_Params.shopPanelContainer.SetActive(false);
            }
            shopPanel_Params.isDisplayed = false;
			resumeButton.SetActive(false);
		    backButton.SetActive(false);
            while (!_EnergyFinished)
            {
                yield return null;
            }
        }

		// The icon turns active and flashes before the delay, so the player sees it before the
		// white screen covers it.
		_MyDisplayedSkillpoint.ChangeIconColorToActive();
		_MyDisplayedSkillpoint.ShowFlash();

        yield return new WaitForSeconds(confirmationDelay - 0.1f);

        scr_PanelManager.Instance.SetBlackScreenColor(Color.white);
        // Turns the black screen white and waits for its fade; the second argument of
        // EnableBlackScreen is passed as given.
        yield return scr_PanelManager.Instance.EnableBlackScreen(true, 10);

        // For skill loot, the confirmation is filled while the screen is white but stays at alpha
        // 0 until ShowConfirmation below.
        if (shopPanel_Params.isFromSkillLoot)
        {
            OpenConfirmation();
        }
        HideAllEnergyLines();

        // Counts the purchase overall, per category and per power internal name, and reports the
        // power to analytics.
        scr_StatsManager.Instance.AddStat("UpgradePurchasedInCard", 1);
        scr_StatsManager.Instance.AddStat("UpgradePurchased", 1);
        if (_MyDisplayedSkillpoint.upgradeType == aptitudeCategoryEnum.Mobility)
        {
            scr_StatsManager.Instance.AddStat("SpecificUpgradePurchased_Mobility", 1);
        }
        if (_MyDisplayedSkillpoint.upgradeType == aptitudeCategoryEnum.BasicAttack)
        {
            scr_StatsManager.Instance.AddStat("SpecificUpgradePurchased_Attack", 1);
        }
        if (_MyDisplayedSkillpoint.upgradeType == aptitudeCategoryEnum.Passive)
        {
            scr_StatsManager.Instance.AddStat("SpecificUpgradePurchased_Passive", 1);
        }
        scr_Analytic.Instance.BuyPower(_MyDisplayedSkillpoint._MyPower.internalName);
        scr_StatsManager.Instance.AddStat("SpecificUpgradePurchased_" + _MyDisplayedSkillpoint._MyPower.internalName, 1);

        // The room no longer holds an upgrade, and the state is saved now; CloseConfirmation later
        // marks the room as purchased and not enterable.
        if (_RoomConfig != null && !_RoomConfig.Equals(default(scr_RoomConfig)))
        {
            _RoomConfig.containUpgrade = false;
            scr_SaveManager.instance.SaveCurrentState();
        }

        shopPanel_Params.shopScript.powerPriceLabel.gameObject.SetActive(false);
        shopPanel_Params.shopScript.upgradeButton.isEnabled = !_MyDisplayedSkillpoint._MyPower.IsActive;
        shopPanel_Params.shopScript.powerPriceManaSprite.gameObject.SetActive(!_MyDisplayedSkillpoint._MyPower.IsActive);

        if(shopPanel_Params.shopScript.buyingCompleteFX != null)
        {
            Instantiate(shopPanel_Params.shopScript.buyingCompleteFX, shopPanel_Params.shopScript.upgradeButton.transform.position, shopPanel_Params.shopScript.upgradeButton.transform.rotation);
        }
        // Skill loot shows the confirmation and leaves closing to the player; every other purchase
        // closes at once.
        if (shopPanel_Params.isFromSkillLoot)
        {
            ShowConfirmation();
        }
        else
        {
            CloseConfirmation();
        }
    }

    /// <summary>
    /// Raises the tier-0 powers of the two trees other than the given one; the given tree is left
    /// alone.
    /// </summary>
    private void ResetTier0Except(UISkillTree tree)
    {
        if(tree != _BasicTree)
        {
            ResetTier0In(_BasicTree);
        }
        if(tree != _PassiveTree)
        {
            ResetTier0In(_PassiveTree);
        }
        if(tree != _MobilityTree)
        {
            ResetTier0In(_MobilityTree);
        }
    }

    /// <summary>
    /// Only powers at tier 0 change, so repeated calls are harmless to other tiers.
    /// </summary>
    private void ResetTier0In(UISkillTree tree)
    {
        foreach (scr_SkillPoint skillPoint in tree.skillPoints)
        {
            if(skillPoint._MyPower.tier == 0)
            {
                skillPoint._MyPower.SetTier(1);
            }
        }
    }

    /// <summary>
    /// True when the node is inactive, at tier 1 or below, and has at most one inactive ancestor,
    /// which must also be at tier 1 or below. For example, parents [active A, inactive tier-1 B]
    /// give true; adding another inactive parent gives false.
    /// </summary>
    private  bool CheckIfInFirst2SkillFromBranch(Dictionary<int, SkillNode> skillNodeDict, SkillNode node)
    {
        if(skillNodeDict[node.id].CurrentPower.IsActive)
        {
            return false;
        }
        if(skillNodeDict[node.id].CurrentPower.tier > 1)
        {
            return false;
        }

        // Active ancestors are skipped, so only the still-locked part of the branch counts toward
        // the limit of one.
        int count = 0;
        for(int i=0; i<node.parentList.Count; i++)
        {
            if(skillNodeDict[node.parentList[i]].CurrentPower.IsActive)
            {
                continue;
            }

            if(skillNodeDict[node.parentList[i]].CurrentPower.tier > 1)
            {
                return false;
            }

            ++count;
            if(count > 1)
            {
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// Only works inside a skill-loot visit and only for the three tree sections; any other section
    /// logs and returns.
    /// </summary>
    public void LootUnlock()
    {
        if (!shopPanel_Params.isFromSkillLoot)
        {
            return;
        }
        scr_SkillPoint toBuy = null;
        switch(talentMan_Params.displayedSection)
        {
            case TalentTree_SectionEnum.Passive:
                toBuy = RandomUnlock(_PassiveTree);
                break;
            case TalentTree_SectionEnum.Mobility:
                toBuy = RandomUnlock(_MobilityTree);
                break;
            case TalentTree_SectionEnum.Basicattack:
                toBuy = RandomUnlock(_BasicTree);
                break;
            default:
                Debug.Log("LootUnlock() called in an inapropriate time, the tree section " + talentMan_Params.displayedSection + " is not supported");
                return;
        }
        // With nothing purchasable in the tree the loot closes without buying.
        if(toBuy == null)
        {
            CloseConfirmation();
            return;
        }
        DisplayThisPowerInShop(toBuy);
        toBuy.SetSelectedCircle(true);
        // The chosen point is shown and selected first, because BuyThisPower buys the displayed
        // point; with isFromSkillLoot set, the free path goes straight to DoBuy.
        BuyFreeThisPower();
    }

    /// <summary>
    /// Collects the Purchasable points and returns one uniformly at random, or null when there are
    /// none. The single-item branch returns the same result the random pick would.
    /// </summary>
    private scr_SkillPoint RandomUnlock(UISkillTree tree)
    {
        List<scr_SkillPoint> unlockables = new List<scr_SkillPoint>();
        foreach (scr_SkillPoint skill in tree.skillPoints)
        {
            if (skill._MyPower.currentStatus == aptitudeStateEnum.Purchasable)
            {
                unlockables.Add(skill);
            }
        }
        if(unlockables.Count > 1)
        {
            return unlockables[Random.Range(0,unlockables.Count)];
        }
        if(unlockables.Count == 1)
        {
            return unlockables[0];
        }
        return null;
    }

    /// <summary>
    /// Calls HideEnergyLine on every scr_SkillPoint found under the mobility tree panel.
    /// </summary>
    private void HideAllEnergyLines()
    {
        scr_SkillPoint[] childs = ui2D_Params.mobilityTreePanel.GetComponentsInChildren<scr_SkillPoint>();
        foreach (scr_SkillPoint skill in childs)
        {
            skill.HideEnergyLine();
        }
    }

    /// <summary>
    /// Ends the wait loop in DoBuy.
    /// </summary>
    public void EnergyFinished()
    {
        _EnergyFinished = true;
    }

	/// <summary>
	/// Fills the confirmation with a chakra sprite for the category (red for anything other than
	/// the three trees) and the power's icon and texts. It activates the panel at alpha 0, so
	/// nothing shows until ShowConfirmation.
	/// </summary>
	private void OpenConfirmation()
	{
		string colorUnderSpriteName;
		switch (_MyDisplayedSkillpoint.upgradeType)
		{
			case aptitudeCategoryEnum.BasicAttack:
				colorUnderSpriteName = "OrangeChakra";
				break;
			case aptitudeCategoryEnum.Mobility:
				colorUnderSpriteName = "BlueChakra";
				break;
			case aptitudeCategoryEnum.Passive:
				colorUnderSpriteName = "GreenChakra";
				break;
			default:
				colorUnderSpriteName = "RedChakra";
				break;
		}
		// MakePixelPerfect resizes the sprite to the native size of the newly set sprite.
		confirmationUnderSprite.spriteName = colorUnderSpriteName;
		confirmationUnderSprite.MakePixelPerfect();

		confirmationPowerSprite.spriteName = _MyDisplayedSkillpoint._MyIconSpriteName;
		confirmationLabel.text = _MyDisplayedSkillpoint._MyPower.GetLocalizedName();
		confirmationDescrLabel.text = _MyDisplayedSkillpoint._MyPower.GetLocalizedDescription();
		confirmationFlavorLabel.text = _MyDisplayedSkillpoint._MyPower.GetLocalizedNarration();

		UIPanel confirmPanelScript = confirmationPanel.GetComponent<UIPanel>();
		confirmPanelScript.alpha = 0;
		confirmationPanel.SetActive(true);
	}

    /// <summary>
    /// Reveals the confirmation with its FX and hides all three tree panels behind it.
    /// </summary>
    private void ShowConfirmation()
    {
        confirmationPanel.GetComponent<UIPanel>().alpha = 1;   
        confirmationFX.SetActive(true);        
        ui2D_Params.passiveTreePanel.alpha = 0; 
        ui2D_Params.basicsTreePanel.alpha = 0;                     
        ui2D_Params.mobilityTreePanel.alpha = 0;
    }

    /// <summary>
    /// Ends a purchase or trap. It hides the confirmation content, marks the room as purchased and
    /// not enterable, then leaves by ExitByAltar or, for skill loot, by deleting the panel
    /// directly.
    /// </summary>
    public void CloseConfirmation()
    {
        confirmationContent.SetActive(false);

        // Skipped when no room config exists, as for skill loot or a trap that found nothing to
        // take.
        if (_RoomConfig != null && !_RoomConfig.Equals(default(scr_RoomConfig)))
        {
            _RoomConfig.upgradePurchased = true;
            _RoomConfig.enterable = false;
        }
		
        scr_PanelManager.Instance.UnhidePanel("Level");

        // Only altar visits return the level state to CardTable; a skill loot leaves the state as
        // it was.
        if (!shopPanel_Params.isFromSkillLoot)
        {
            scr_GameManager.Instance.currentGameState.currentLevelState = inGameState.CardTable;
        }
        if (scr_GameManager.Instance.inTutorial == InTutorialEnum.CardsTutorial)
        {
            scr_TutorialManager.Instance.RestoreStepPanel();
            scr_TutorialManager.Instance.TryRestoreExitPanel();
        }
        if (!shopPanel_Params.isFromSkillLoot)
        {
            ExitByAltar();
        }
        else
        {
            scr_PanelManager.Instance.imInTalentTree = false;
            scr_PanelManager.Instance.DeletePanel("TalentTree");
        }
		LoF_AudioManager.Instance.Play_Music();
    }

    /// <summary>
    /// Shows a relic's tier-specific name and description, its narration, and its charges per room
    /// plus the avatar's extra relic charge. Tiers outside 1 to 3 keep the previous name and
    /// description.
    /// </summary>
    public void DisplayRelicOnPanel(scr_Relic relic)
    {
        // A relic that is not in the owned list maps to index 0, so switching continues from the
        // first owned relic.
        _CurrentRelicIndexInList = FindRelicIndex(relic.internalName);
        _MyDisplayedRelic = relic;
        switch (relic.tier)
        {
            case 1:
                relicPanel_Params.relicPanelScript.relicNameLabel.text = relic.GetLocalizedName(1);
                relicPanel_Params.relicPanelScript.relicDefinitionLabel.text = relic.GetLocalizedDescription(1);
                break;
            case 2:
                relicPanel_Params.relicPanelScript.relicNameLabel.text = relic.GetLocalizedName(2);
                relicPanel_Params.relicPanelScript.relicDefinitionLabel.text = relic.GetLocalizedDescription(2);
                break;
            case 3:
                relicPanel_Params.relicPanelScript.relicNameLabel.text = relic.GetLocalizedName(3);
                relicPanel_Params.relicPanelScript.relicDefinitionLabel.text = relic.GetLocalizedDescription(3);
                break;
            default:
                break;
        }
        
        relicPanel_Params.relicPanelScript.relicNameLabel.MarkAsChanged();
        relicPanel_Params.relicPanelScript.relicDefinitionLabel.MarkAsChanged();
        relicPanel_Params.relicPanelScript.relicNarrationLabel.text = relic.GetLocalizedNarration();
        relicPanel_Params.relicPanelScript.relicNarrationLabel.MarkAsChanged();
        relicPanel_Params.relicPanelScript.SetCharges(relic.GetChargePerRoom() + scr_GOList.Instance.GetCurrentAvatarScript().GetExtraRelicCharge());

        if (scr_GameManager.Instance.inTutorial == InTutorialEnum.CardsTutorial)
        {
            scr_PanelManager.Instance.GetOrAddPanel("Tuto").GetComponent<scr_PanelTutorial>().EnableBoomerangImage(true);
        }
    }

    /// <summary>
    /// Steps one relic and wraps: with 4 relics, up from index 3 goes to 0 and down from 0 goes to
    /// 3. It needs at least one owned relic, or the list access throws.
    /// </summary>
    public void SwitchRelic(bool up)
    {
        int idx = _CurrentRelicIndexInList + (up ? 1 : -1);
        if (idx >= _OwnedRelicList.Count)
        {
            idx = 0;
        }
        if (idx < 0)
        {
            idx = _OwnedRelicList.Count - 1;
        }
        DisplayRelicOnPanel(_OwnedRelicList[idx]);
    }

    /// <summary>
    /// Equips the displayed relic through the relic manager, then re-reads the manager's current
    /// relic for the arm display and plays a sound by tier.
    /// </summary>
    public void EquipThisRelic()
    {
        Debug.Log("Equip " + _MyDisplayedRelic.internalName + " as new Current Glyph");
        // Turning the FX objects off and then on restarts them even if they are already active.
        _Kit3D_Wrapper.eyesFXOnClick.SetActive(false);
        _Kit3D_Wrapper.eyesFXOnClick.SetActive(true);
        _Kit3D_Wrapper.equipFX.SetActive(false);
        _Kit3D_Wrapper.equipFX.SetActive(true);
        _RelicManager.SetActive(_MyDisplayedRelic, true, 1);
        _CurrentRelic = _RelicManager.currentRelic;
        SetIconOnArm(_CurrentRelic);
        // Tells the panel manager to wait for the equip FX.
        scr_PanelManager.Instance.waitForEquipFX = true;


        switch (_MyDisplayedRelic.tier)
        {
            case 1:
                LoF_AudioUtilities.PlaySFX(LoF_AudioManager.Instance.uiSFX.upgradeScreen_EquipGlyph_Bronze, false);
                break;
            case 2:
                LoF_AudioUtilities.PlaySFX(LoF_AudioManager.Instance.uiSFX.upgradeScreen_EquipGlyph_Silver, false);
                break;
            case 3:
                LoF_AudioUtilities.PlaySFX(LoF_AudioManager.Instance.uiSFX.upgradeScreen_EquipGlyph_Gold, false);
                break;
        }

        // In the cards tutorial, equipping a relic ends the talent tree visit and the room.
        if (scr_GameManager.Instance.inTutorial == InTutorialEnum.CardsTutorial)
        {
            StartCoroutine(BackToCardTableByGlyphsCo());
        }
    }

    private IEnumerator UpdateRelicPanel()
    {
        yield return new WaitForEndOfFrame();
        DisplayRelicOnPanel(_MyDisplayedRelic);
    }

    /// <summary>
    /// Replaces the relic mesh in the figure's hand, resets it to the hand dummy's origin, rotation
    /// and unit scale, and copies the dummy's layer onto the new object.
    /// </summary>
    private void SpawnMesh(GameObject meshPrefab)
    {
        if (_SpawnedMeshRelic)
        {
            Destroy(_SpawnedMeshRelic);
        }
        _SpawnedMeshRelic = Instantiate(meshPrefab);
        _SpawnedMeshRelic.transform.parent = _Kit3D_Wrapper.handDummy.transform;
        _SpawnedMeshRelic.transform.localPosition = Vector3.zero;
        _SpawnedMeshRelic.transform.localRotation = Quaternion.identity;
        _SpawnedMeshRelic.transform.localScale = Vector3.one;
        _SpawnedMeshRelic.layer = _Kit3D_Wrapper.handDummy.layer;
    }

    /// <summary>
    /// Gives the spawned relic mesh a tier icon material and outline; tier 1 and any unknown tier
    /// use the tier-1 pair.
    /// </summary>
    private void SetMaterials(int tier)
    {
        Material material;
        Material outlineMaterial;
        switch (tier)
        {
            case 1:
            default:
                material = _Kit3D_Wrapper.tier1MatIcon;
                outlineMaterial = _Kit3D_Wrapper.tier1OutlineMatIcon;
                break;
            case 2:
                material = _Kit3D_Wrapper.tier2MatIcon;
                outlineMaterial = _Kit3D_Wrapper.tier2OutlineMatIcon;
                break;
            case 3:
                material = _Kit3D_Wrapper.tier3MatIcon;
                outlineMaterial = _Kit3D_Wrapper.tier3OutlineMatIcon;
                break;
        }
        // Needs a mesh spawned by SpawnMesh first; SetIconOnArm calls it only right after a match.
        _SpawnedMeshRelic.GetComponent<Renderer>().materials = new[] { material, outlineMaterial };
    }

    /// <summary>
    /// Puts a relic on the figure. The relic mesh is found by internal name in the HUD glyph list,
    /// and the arm material and FX follow the relic's tier.
    /// </summary>
    public void SetIconOnArm(scr_Relic relic)
    {
        List<scr_HUDGlyphs.Meshes> meshList = scr_PanelManager.Instance.GetOrAddPanel("Level").GetComponent<scr_PanelLevel>().hudGlyphScript.meshList;
        scr_HUDGlyphs.Meshes meshObj;
        // The loop stops at the first name match. When nothing matches, the previous relic mesh
        // stays in the hand.
        for (int i = 0; i < meshList.Count; i++)
        {
            meshObj = meshList[i];
            if (meshObj.relicName == relic.internalName)
            {
                SpawnMesh(meshObj.mesh);
                SetMaterials(relic.tier);
                break;
            }
        }

        Material[] mat = new Material[_Kit3D_Wrapper.talentManMesh.materials.Length];
        // ResetHand fills the same array: it turns every hand and arm FX off and assigns the off
        // materials, before slot 1 is overwritten below.
        ResetHand(mat);

        // Tier 1 lights only the hand FX; tiers 2 and 3 also light the arm FX. An unknown tier
        // keeps the off materials.
        switch (relic.tier)
        {
            case 1:
                _Kit3D_Wrapper.talentManMesh.materials[_GlyphArmTatooIndex] = _Kit3D_Wrapper.handMaterialT1;
                _Kit3D_Wrapper.handFXT1.SetActive(true);
                mat[1]= _Kit3D_Wrapper.handMaterialT1;
                break;
            case 2:
                _Kit3D_Wrapper.talentManMesh.materials[_GlyphArmTatooIndex] = _Kit3D_Wrapper.handMaterialT2;
                _Kit3D_Wrapper.handFXT2.SetActive(true);
                _Kit3D_Wrapper.armFXT2.SetActive(true);
                mat[1]= _Kit3D_Wrapper.handMaterialT2;
                break;
            case 3:
                _Kit3D_Wrapper.talentManMesh.materials[_GlyphArmTatooIndex] = _Kit3D_Wrapper.handMaterialT3;
                _Kit3D_Wrapper.handFXT3.SetActive(true);
                _Kit3D_Wrapper.armFXT3.SetActive(true);
                mat[1]= _Kit3D_Wrapper.handMaterialT3;
                break;
        }
        // Assigning the array applies the tier hand material in slot 1, while slot 2 keeps the
        // unlit outline from ResetHand.
        _Kit3D_Wrapper.talentManMesh.materials = mat;
    }

    /// <summary>
    /// Puts the figure's hand into its off state: base material in slot 0, off hand material in
    /// slot 1, unlit outline in slot 2, and every tier FX off. A caller's array is filled in place,
    /// which lets SetIconOnArm edit it afterwards.
    /// </summary>
    public void ResetHand(Material[] tempMat = null)
    {
        if (tempMat == null)
        {
            tempMat = new Material[_Kit3D_Wrapper.talentManMesh.materials.Length];
        }
        
        tempMat[0]= _Kit3D_Wrapper.talentManMesh.materials[0];
        tempMat[1]= _Kit3D_Wrapper.handMaterialOff;
        tempMat[2]= _Kit3D_Wrapper.handOutlineOff;
        _Kit3D_Wrapper.handFXT1.SetActive(false);
        _Kit3D_Wrapper.handFXT2.SetActive(false);
        _Kit3D_Wrapper.handFXT3.SetActive(false);
        _Kit3D_Wrapper.armFXT2.SetActive(false);
        _Kit3D_Wrapper.armFXT3.SetActive(false);
        _Kit3D_Wrapper.talentManMesh.materials = tempMat;
    }

    /// <summary>
    /// Linear search by internal name, returning 0 when the relic is not owned.
    /// </summary>
    private int FindRelicIndex(string relicName)
    {
        for (int i = 0; i < _OwnedRelicList.Count; i++)
        {
            if (relicName == _OwnedRelicList[i].internalName)
                return i;
        }
        return 0;
    }
}
