/*
 * Drives one node of a talent tree UI. Init finds the avatar's power manager for the node's
 * category and picks the power whose internal name matches powerInternalName. It then sets the
 * selection ring, icon sprite, circles, FX and colours from that power's status and the player's
 * health or mana. A static field tracks the selected node, and a click hands the node to the
 * parent scr_TalentTree's shop display. Energy line FX are spawned under the start dummy, either
 * animated with a callback or already full, and in the editor a shared flag lets nodes re-place
 * their connecting sprite each frame.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

public class scr_SkillPoint : MonoBehaviour {
	//Editor variable
	private static bool PlaceAllLinesStatic;
	public bool placeAllLines = false;
	public bool enableChangeToPlaceLines;
	public bool hided;
	
	[SerializeField] public LoF.aptitudeCategoryEnum upgradeType;
	[SerializeField] public string powerInternalName;
	
	public scr_PowerManager _PowerManagerRef {get; set;}
	private List<scr_Power> _PowerList = new List<scr_Power>();
	public scr_Power _MyPower {get; set;}

	public SkillPoint_CachedElements cachedElements;
	public SkillPoint_Parameters parameters;
	
	private scr_TalentTree _TalentTreeScript;
	/// <summary>
	/// Looked up from the parents on first access and cached afterwards.
	/// </summary>
	public scr_TalentTree TalentTreeScript {
		get {
			if (_TalentTreeScript == null) { _TalentTreeScript = GetComponentInParent<scr_TalentTree>(); }
			return _TalentTreeScript;
		}
	}

	public UIAtlas _MyAtlas {get; set;}

	public string _MyIconSpriteName {get; set;}
	public TalentTree_UI2DParametersColor _MyColorPalet {get; set;}
	
	private bool _IsSelected;
	private bool _CanBeBought; //Available, lack resource
	
	private Collider _MyCollider;

	private UIPanel _ParentPanel;
	public UIPanel ParentPanel {
		get {
			if (_ParentPanel == null) {
				_ParentPanel = GetComponentInParent<UIPanel>(); }
			return _ParentPanel;
		}
	}

	/// <summary>
	/// Static, so the atlas sprite list is fetched once, by the first node whose SetIcon runs, and
	/// shared by all nodes.
	/// </summary>
	private static BetterList<string> _AtlasSpriteNameList;

	/// <summary>
	/// Reads _MyPower, which is only set when Init finds a matching power.
	/// </summary>
	public bool IsActive { get { return _MyPower.currentStatus == LoF.aptitudeStateEnum.Active; } }
	/// <summary>
	/// Decides which resource pays for powers: health for that character, mana for any other.
	/// </summary>
	public bool CostHealth { get { return scr_GOList.Instance.currentCharacter == LoF.CharacterEnum.Rasimov; } }
	/// <summary>
	/// Node most recently passed to SetSelectedCircle; only it can show the selection ring.
	/// </summary>
	public static scr_SkillPoint selectedSkillpoint;

	//***************************************MONOBEHAVIOUR**********************************
	private void Start()
	{
		if (_MyCollider == null) { _MyCollider = GetComponent<Collider>(); }
	}

	private void Update()
	{
		// FX and the energy line stay hidden while the parent panel is below full alpha and return
		// once it reaches 1; checked every frame.
		if (ParentPanel.alpha < 1f) {
			if (cachedElements.fxSocket.activeSelf) {
				cachedElements.fxSocket.SetActive(false);
			}
			//Hide if inactive
			HideEnergyLine();
		} else {
			if (!cachedElements.fxSocket.activeSelf) {
				cachedElements.fxSocket.SetActive(true);
			}
			//Re-Show if reactive
			UnhideEnergyLine();
		}
		
		// This if has no braces and governs only the next if, so PlaceLine runs only in the editor
		// while SwitchPlacingState runs everywhere.
		if (Application.isEditor)
		if (PlaceAllLinesStatic && parameters.myPreviousSkillPoint != null) { 
			PlaceLine(); 
		}
		SwitchPlacingState();
	}

	private void SwitchPlacingState()
	{
		// Reconciles this node with the shared flag: a node not allowed to change it is forced to
		// follow, otherwise its inspector value becomes the shared one. Anchors then update every
		// frame while placing, or only on enable otherwise.
		if (PlaceAllLinesStatic != placeAllLines) {
			if (!enableChangeToPlaceLines) {
				placeAllLines = PlaceAllLinesStatic; //forceIt
			} else { //Can switch to edit lines
				PlaceAllLinesStatic = placeAllLines;
			}
			
			if (PlaceAllLinesStatic) {
				cachedElements.fxEnergyLineEndDummy.GetComponent<UIWidget>().updateAnchors = UIRect.AnchorUpdate.OnUpdate;
				cachedElements.fxEnergyLineStartDummy.GetComponent<scr_UIGameObjectWrapper>().updateAnchors = UIRect.AnchorUpdate.OnUpdate;
			} else {
				cachedElements.fxEnergyLineEndDummy.GetComponent<UIWidget>().updateAnchors = UIRect.AnchorUpdate.OnEnable;
				cachedElements.fxEnergyLineStartDummy.GetComponent<scr_UIGameObjectWrapper>().updateAnchors = UIRect.AnchorUpdate.OnEnable;
			}
		}
	}
	
	/********************************INIT*******************************/
	//20190911 SHARED: Called also by Rasimov when he changes the Skill state.
	public void Init(bool isGold = false)
	{
		// Fetched here as well as in Start in case Init runs before Start.
		if (_MyCollider == null) { _MyCollider = GetComponent<Collider>(); }
		
		// Hidden nodes deactivate themselves and skip everything else, including the power lookup.
		if (hided) {
			HideSkillpoint();
			return;
		}

		// The category picks both the avatar's power manager and the colour palette.
		switch (upgradeType)
		{
		case LoF.aptitudeCategoryEnum.Passive:
			_PowerManagerRef = scr_GOList.Instance.GetCurrentAvatarScript().passive;
			_MyColorPalet = TalentTreeScript.ui2D_Params.passiveColor;
			break;
		case LoF.aptitudeCategoryEnum.BasicAttack:
			_PowerManagerRef = scr_GOList.Instance.GetCurrentAvatarScript().attack;
			_MyColorPalet = TalentTreeScript.ui2D_Params.basicAttackColor;
			break;
		case LoF.aptitudeCategoryEnum.Mobility:
			_PowerManagerRef = scr_GOList.Instance.GetCurrentAvatarScript().mobility;
			_MyColorPalet = TalentTreeScript.ui2D_Params.mobilityColor;
			break;
		}
		_PowerList = _PowerManagerRef.GetAllPower();
		bool matchFound = false;
		// Linear search by internal name; the first match wins.
		foreach (scr_Power item in _PowerList) {
			if (item.internalName == powerInternalName) {
				_MyPower = item; matchFound = true; break;
			}
		}
		// Without a match the node keeps whatever visuals and _MyPower it had before.
		if (!matchFound) {
			return;	
		}
		
		// Clears this node's ring, and as a side effect registers this node as selectedSkillpoint,
		// so after a tree Init the last node initialised holds it.
		SetSelectedCircle(false);
		SetIcon();
		SetActiveSkillpoint(isGold);
		SetColor(_MyPower.currentStatus, isGold);
	}

	//To hide a powerNode
	private void HideSkillpoint()
	{
		if (cachedElements.myPowerIcon) { cachedElements.myPowerIcon.gameObject.SetActive(false); }
		if (cachedElements.myPowerSelectedCircleCenter) { cachedElements.myPowerSelectedCircleCenter.gameObject.SetActive(false); }
		if (cachedElements.myPowerSelectedCircleOutline) { cachedElements.myPowerSelectedCircleOutline.gameObject.SetActive(false); }
		if (cachedElements.myPowerSelectedCircleUnder) { cachedElements.myPowerSelectedCircleUnder.gameObject.SetActive(false); }
		if (cachedElements.myCircle) { cachedElements.myCircle.gameObject.SetActive(false); }
		if (cachedElements.myCircle_Glowed) { cachedElements.myCircle_Glowed.gameObject.SetActive(false); }
		if (cachedElements.mySkillTreeLine) { cachedElements.mySkillTreeLine.gameObject.SetActive(false); }
		if (cachedElements.lockIcon) { cachedElements.lockIcon.gameObject.SetActive(false); }
		if (_MyCollider) { _MyCollider.enabled = false; }
		gameObject.SetActive(false);
	}
	
	//Put the Circle to isSelect && desactive other selection
	public void SetSelectedCircle(bool enable)
	{
		_IsSelected = enable;
		//Desactive selection on last selected skillpoint
		if (selectedSkillpoint != null && selectedSkillpoint != this) {
			selectedSkillpoint.SetSelectedCircle(false); 
		}
		
		selectedSkillpoint = this; //register the current selectedSkillpoint
		
		if (cachedElements.myPowerSelectedCircleCenter) { cachedElements.myPowerSelectedCircleCenter.gameObject.SetActive(_IsSelected); }
		if (cachedElements.myPowerSelectedCircleOutline) { cachedElements.myPowerSelectedCircleOutline.gameObject.SetActive(_IsSelected); }
		if (cachedElements.myPowerSelectedCircleUnder) { cachedElements.myPowerSelectedCircleUnder.gameObject.SetActive(_IsSelected); }
	}

	private void SetIcon()
	{
		bool hasFoundIcon = false;
		
		string spName;
		// Sprite names are a category prefix plus the power's internal name, e.g. Mobility with
		// Dash gives TalentMan_Mobility_Dash; any category other than BasicAttack or Mobility uses
		// the passive prefix.
		if(upgradeType == LoF.aptitudeCategoryEnum.BasicAttack) {
			spName = "TalentMan_Basics_" + _MyPower.internalName;
		} else if (upgradeType == LoF.aptitudeCategoryEnum.Mobility) {
			spName = "TalentMan_Mobility_" + _MyPower.internalName;
		} else {
			spName = "TalentMan_Passives_" + _MyPower.internalName;
		}
		
		if (_AtlasSpriteNameList == null) { _AtlasSpriteNameList = TalentTreeScript.ui2D_Params.iconAtlas.GetListOfSprites(); }
		
		//Put the Atlas (from} TalentManager
		cachedElements.myPowerIcon.atlas = TalentTreeScript.ui2D_Params.iconAtlas;
		_MyAtlas = TalentTreeScript.ui2D_Params.iconAtlas;

		if(_AtlasSpriteNameList.Contains(spName) )
		{
			cachedElements.myPowerIcon.spriteName = spName;
			_MyIconSpriteName = spName;
			hasFoundIcon = true;
		}

		// A missing sprite falls back to the default icon, and _MyIconSpriteName keeps its old
		// value.
		if(!hasFoundIcon) {
			cachedElements.myPowerIcon.spriteName = "TalentMan_DefaultIcon";
		}
	}
	
	//ACTIVE & INACTIVE
	public void SetActiveSkillpoint(bool isGold = false)
	{
		//Activate myPowerIcon;
		SetActive(cachedElements.myPowerIcon.gameObject, true);

		//GOLD IS DEPRECATED
		bool forceTest = isGold;

		//Clear the FX spawned by a previous call
		foreach (Transform child in cachedElements.fxSocket.transform) { Destroy(child.gameObject); }

		/********ACTIVE*************/ 
		if (_MyPower.currentStatus == LoF.aptitudeStateEnum.Active && !isGold) {
			//Inactive Circle around node
			SetActive(cachedElements.myCircle.gameObject, false);
			//Active Circle around node
			SetActive(cachedElements.myCircle_Glowed.gameObject, true);
			//Line
			SetActive(cachedElements.mySkillTreeLine.gameObject, true);

			//FX blue sparkle
			NGUITools.AddChild(cachedElements.fxSocket, cachedElements.boughtFXPrefab);
			
			//show the activation fx
			GameObject energyPrefab = null;
			// Chooses the energy line prefab that matches this node's category.
			switch (upgradeType) {
				case LoF.aptitudeCategoryEnum.BasicAttack: energyPrefab = TalentTreeScript.prefabAttackEnergy; break;
				case LoF.aptitudeCategoryEnum.Mobility: energyPrefab = TalentTreeScript.prefabMobilityEnergy; break;
				case LoF.aptitudeCategoryEnum.Passive: energyPrefab = TalentTreeScript.prefabPassiveEnergy; break;
			}
			// A filled line is created on every call, replacing the previous line.
			if (cachedElements.myFXEnergyLine != null) { Destroy(cachedElements.myFXEnergyLine.gameObject); }
			// Drawn already full and with no callback, unlike the animated line from
			// ShowEnergyLine.
			ShowEnergyLineFilled(energyPrefab);
		}
		/********PURCHASABLE*************/
		else if (_MyPower.currentStatus == LoF.aptitudeStateEnum.Purchasable) {
			//Active Circle around node
			SetActive(cachedElements.myCircle.gameObject, true);
			//Inactive Circle around node
			SetActive(cachedElements.myCircle_Glowed.gameObject, false);
			//Line
			SetActive(cachedElements.mySkillTreeLine.gameObject, true);

			// With isGold the buyable FX is shown even when resources are short.
			if (HaveEnoughResources() || forceTest) {
				//spawn the FX around the node that will stay until you select it
				NGUITools.AddChild(cachedElements.fxSocket, cachedElements.buyableFXPrefab);
			} else {
				NGUITools.AddChild(cachedElements.fxSocket, cachedElements.unbuyableFXPrefab);
			}

		}
		/********LOCKED-INACTIVE*************/
		else if (_MyPower.currentStatus == LoF.aptitudeStateEnum.Locked) {
			//Active Circle around node
			SetActive(cachedElements.myCircle.gameObject, true);
			//Inactive Circle around node
			SetActive(cachedElements.myCircle_Glowed.gameObject, false);
			//Line
			SetActive(cachedElements.mySkillTreeLine.gameObject, true);
		}
		/********UNAVAILABLE-INACTIVE*************/
		else if (_MyPower.currentStatus == LoF.aptitudeStateEnum.Unavailable) {
			// Unavailable nodes are deactivated entirely, including their collider and energy
			// line.
			HideSkillpoint();
			HideEnergyLine();
		}
		/********UNLOCKED-INACTIVE*************/
		else {
			//Active Circle around node
			SetActive(cachedElements.myCircle.gameObject, true);
			//Inactive Circle around node
			SetActive(cachedElements.myCircle_Glowed.gameObject, false);
			//Line
			SetActive(cachedElements.mySkillTreeLine.gameObject, true);
		}
		
		// The lock icon shows only for Locked, whichever branch ran above.
		cachedElements.lockIcon.gameObject.SetActive(_MyPower.currentStatus == LoF.aptitudeStateEnum.Locked);
	}

	private void SetActive(GameObject go, bool activate)
	{
		//Only if needed
		if (go.activeSelf != activate) {
			// Skips SetActive when the object is already in the wanted state.
			go.SetActive(activate);
		}
	}

	//Check if player has enough resources
	public bool HaveEnoughResources()
	{
		// Health must strictly exceed the price, while mana may equal it: with a price of 10,
		// health 10 fails but mana 10 passes.
		bool hr = (CostHealth) ?
			_MyPower.GetPrice() < scr_ResourceManager.Instance.GetResource(LoF.resourceType.Health)
			: _MyPower.GetPrice() <= scr_ResourceManager.Instance.GetResource(LoF.resourceType.Mana)
			;
		
		return hr;
	}

	//Set the color & icon depending on pwrState
	private void SetColor(LoF.aptitudeStateEnum powerState, bool isGold = false)
	{
		bool forceTest = isGold;
		
		// Active, Purchasable and the fallback each paint the same seven sprites; Locked also
		// tints the lock icon and turns the power icon black.
		if (powerState == LoF.aptitudeStateEnum.Active) {
			cachedElements.myCircle.color = _MyColorPalet.activeColor;
			cachedElements.mySkillTreeLine.color =  _MyColorPalet.activeColor;
			cachedElements.myCircle_Glowed.color =  _MyColorPalet.activeColor;
			cachedElements.myPowerSelectedCircleCenter.color = _MyColorPalet.activeColor;
			cachedElements.myPowerSelectedCircleOutline.color =  Color.white;
			cachedElements.myPowerSelectedCircleUnder.color =  _MyColorPalet.underColor;
			cachedElements.myPowerIcon.color = _MyColorPalet.activeColor;
		}
		else if (powerState == LoF.aptitudeStateEnum.Purchasable) {
			// Purchasable but unaffordable uses the inactive palette for the circle, line and icon
			// while keeping the available outline; isGold skips the check.
			if (!HaveEnoughResources() && !forceTest) {
				cachedElements.myCircle.color =  _MyColorPalet.inactiveColor;
				cachedElements.mySkillTreeLine.color =  _MyColorPalet.inactiveColor;
				cachedElements.myCircle_Glowed.color =  _MyColorPalet.inactiveColor;
				cachedElements.myPowerSelectedCircleCenter.color =  _MyColorPalet.activeColor;
				cachedElements.myPowerSelectedCircleOutline.color =  _MyColorPalet.availableColor;
				cachedElements.myPowerSelectedCircleUnder.color =  _MyColorPalet.underColor;
				cachedElements.myPowerIcon.color =  _MyColorPalet.inactiveColor;
			} else {
				cachedElements.myCircle.color =  _MyColorPalet.availableColor;
				cachedElements.mySkillTreeLine.color =  _MyColorPalet.availableColor;
				cachedElements.myCircle_Glowed.color =  _MyColorPalet.availableColor;
				cachedElements.myPowerSelectedCircleCenter.color =  _MyColorPalet.activeColor;
				cachedElements.myPowerSelectedCircleOutline.color =  _MyColorPalet.availableColor;
				cachedElements.myPowerSelectedCircleUnder.color =  _MyColorPalet.underColor;
				cachedElements.myPowerIcon.color =  _MyColorPalet.availableColor;
			}
		}
		else if (powerState == LoF.aptitudeStateEnum.Locked) {
			cachedElements.myCircle.color =  _MyColorPalet.inactiveColor;
			cachedElements.mySkillTreeLine.color =  _MyColorPalet.inactiveColor;
			cachedElements.myCircle_Glowed.color =  _MyColorPalet.inactiveColor;
			cachedElements.myPowerSelectedCircleCenter.color =  _MyColorPalet.activeColor;
			cachedElements.myPowerSelectedCircleOutline.color =  Color.white;
			cachedElements.myPowerSelectedCircleUnder.color =  _MyColorPalet.underColor;
			cachedElements.myPowerIcon.color =  Color.black;
			cachedElements.lockIcon.color = _MyColorPalet.lockedColor;
		} 
		else {
			cachedElements.myCircle.color =  _MyColorPalet.inactiveColor;
			cachedElements.mySkillTreeLine.color =  _MyColorPalet.inactiveColor;
			cachedElements.myCircle_Glowed.color =  _MyColorPalet.inactiveColor;
			cachedElements.myPowerSelectedCircleCenter.color =  _MyColorPalet.activeColor;
			cachedElements.myPowerSelectedCircleOutline.color =  Color.white;
			cachedElements.myPowerSelectedCircleUnder.color =  _MyColorPalet.underColor;
			cachedElements.myPowerIcon.color =  _MyColorPalet.inactiveColor;
		}
	}

	public bool CheckAvailable()
	{
		// A root node, with no previous node, counts as reachable; otherwise the previous node's
		// power must be Active.
		bool isActive = parameters.myPreviousSkillPoint == null || parameters.myPreviousSkillPoint.IsActive;
		bool isStateImportant = _MyPower.currentStatus == LoF.aptitudeStateEnum.Unlocked || _MyPower.currentStatus == LoF.aptitudeStateEnum.Purchasable;

		bool haveEnoughResources = HaveEnoughResources();
		bool force = false; //Force to have the sound even if it can't be bought.
		// Available means Unlocked or Purchasable, reachable and affordable.
		return isStateImportant && isActive && (haveEnoughResources || force);
	}
	
	//***************************EVENTS****************************
	public void OnClick()
	{
		// Clicks do nothing while the tree reports locked or the power is Unavailable.
		if (TalentTreeScript.IsLocked()) {
			return;
		}

		if (_MyPower.currentStatus == LoF.aptitudeStateEnum.Unavailable) {
			return;
		}
		//Select this myPower
		if (CheckAvailable())
		{
			// Availability only chooses the sound; the shop display and selection happen either
			// way.
			LoF_AudioUtilities.PlaySFX(LoF_AudioManager.Instance.uiSFX.menuPopUp);
		} else {
			LoF_AudioUtilities.PlaySFX(LoF_AudioManager.Instance.uiSFX.upgradeScreen_ClickSkillpoint);
		}
		
		//show the menu on the right
		TalentTreeScript.DisplayThisPowerInShop(this);
		
		//Show some visual feedback on the talent
		SetSelectedCircle(true);
	}
	
	public void ChangeIconColorToActive()
	{
		// Recolours only the icon; circles and line keep their current colours.
		cachedElements.myPowerIcon.color =  _MyColorPalet.activeColor;
	}
	
	//***************************VISUAL FX****************************
	public void ShowFlash()
	{
		NGUITools.AddChild(cachedElements.fxFlashSocket, cachedElements.screenFlashFXPrefab);
	}
	
	//Parameters are useful only if : notifyOnFinish = true
	public void ShowEnergyLine(GameObject prefab, GameObject caller, string callbackName)
	{
		// Without a start dummy no line is drawn and the callback is sent straight away, so the
		// caller's sequence still continues.
		if (cachedElements.fxEnergyLineStartDummy != null) {
			//Create prefab
			cachedElements.myFXEnergyLine = NGUITools.AddChild(cachedElements.fxEnergyLineStartDummy.gameObject, prefab).GetComponent<scr_EnergyLine_Stretcher_TalentMan>();
			// Autoplays and sends callbackName to caller once fully stretched.
			cachedElements.myFXEnergyLine.Init(prefab, cachedElements.fxEnergyLineStartDummy, cachedElements.fxEnergyLineEndDummy, true, true, caller, callbackName);
			cachedElements.fxEnergyLineStartDummy.GetComponent<scr_UIGameObjectWrapper>().RefreshObjectList();
		} else {
			caller.SendMessage(callbackName);
		}
	}
	
	public void ShowEnergyLineFilled(GameObject prefab)
	{
		if (cachedElements.fxEnergyLineStartDummy != null) {
			cachedElements.myFXEnergyLine = NGUITools.AddChild(cachedElements.fxEnergyLineStartDummy.gameObject, prefab).GetComponent<scr_EnergyLine_Stretcher_TalentMan>();
			cachedElements.myFXEnergyLine.Init(prefab, cachedElements.fxEnergyLineStartDummy, cachedElements.fxEnergyLineEndDummy, false, false, null, string.Empty, true);
			cachedElements.fxEnergyLineStartDummy.GetComponent<scr_UIGameObjectWrapper>().RefreshObjectList();
		}
	}
	
	public void HideEnergyLine()
	{
		// Both the start dummy, which parents the line, and the line itself are toggled, each only
		// when its state differs.
		if (cachedElements.fxEnergyLineStartDummy != null && cachedElements.fxEnergyLineStartDummy.gameObject.activeSelf) {
			cachedElements.fxEnergyLineStartDummy.gameObject.SetActive(false);
		}

		if (cachedElements.myFXEnergyLine != null && cachedElements.myFXEnergyLine.gameObject.activeSelf) {
			cachedElements.myFXEnergyLine.gameObject.SetActive(false);
		}
	}
	
	public void UnhideEnergyLine()
	{
		// Mirrors HideEnergyLine; Update calls it every frame while the panel is fully opaque.
		if (cachedElements.myFXEnergyLine != null && !cachedElements.myFXEnergyLine.gameObject.activeSelf) {
			cachedElements.myFXEnergyLine.gameObject.SetActive(true);
		}

		if (cachedElements.fxEnergyLineStartDummy != null && !cachedElements.fxEnergyLineStartDummy.gameObject.activeSelf) {
			cachedElements.fxEnergyLineStartDummy.gameObject.SetActive(true);
		}
	}
	
	public void PlaceLine()
	{
		//this nodePosition
		Vector3 localPos = transform.localPosition;
		//previous nodePosition
		Vector3 localParentPos =  parameters.myPreviousSkillPoint.transform.localPosition;

		
		Vector3 myPos = transform.position;
		Vector3 parentPos =  parameters.myPreviousSkillPoint.transform.position;
		// Length uses local positions while placement uses world positions; the sprite is 70
		// shorter than the gap, so nodes 200 apart give width 130.
		float dist = Vector3.Distance(localPos, localParentPos);
		
		//Change Length
		cachedElements.mySkillTreeLine.width = ((int)dist - 70);

		//Change position
		Vector3 pos = (myPos - parentPos) * 0.5f + parentPos;
		// Centred at the world-space midpoint between the two nodes.
		cachedElements.mySkillTreeLine.transform.position = pos;
		

		//Change orientation
		float AngleRad = Mathf.Atan2(parentPos.y - myPos.y, parentPos.x - myPos.x);
		// Angle in degrees from this node toward the previous one; a previous node straight to the
		// right gives 0, which becomes -180 after the offset below.
		float AngleDeg = (180 / Mathf.PI) * AngleRad;

		cachedElements.mySkillTreeLine.transform.localRotation = Quaternion.Euler (0, 0, AngleDeg - 180);
	}
}

/// <summary>
/// Inspector-assigned references to the node's sprites, FX sockets and prefabs, plus the energy
/// line it currently shows.
/// </summary>
[Serializable]
public class SkillPoint_CachedElements
{
	//2D
	public UISprite myPowerIcon;
	public UISprite myPowerSelectedCircleCenter;
	public UISprite myPowerSelectedCircleOutline;
	public UISprite myPowerSelectedCircleUnder;
	public UISprite myCircle;
	public UISprite myCircle_Glowed;
	public UISprite mySkillTreeLine;
	public UISprite lockIcon;
	
	//3D
	//3D FXs circles around the bulb for AVAIL/ACTIVE
	public GameObject fxSocket;
	public GameObject fxFlashSocket ;	//Flash apparition when a power is bought
	
	//Buyable
	public GameObject buyableFXPrefab;
	
	//Bought
	public GameObject boughtFXPrefab;
	
	//Buyable but unaffordable
	public GameObject unbuyableFXPrefab;
	
	public GameObject screenFlashFXPrefab;
	
	//FX when buying a skill
	public Transform fxEnergyLineStartDummy;
	public Transform fxEnergyLineEndDummy;
	/// <summary>
	/// Replaced by each ShowEnergyLine or ShowEnergyLineFilled call and toggled by HideEnergyLine
	/// and UnhideEnergyLine.
	/// </summary>
	public scr_EnergyLine_Stretcher_TalentMan myFXEnergyLine;
}

/// <summary>
/// Per-node data: the id used as the key into UISkillTree's node dictionary, and the parent node
/// used for reachability and line placement.
/// </summary>
[Serializable]
public class SkillPoint_Parameters
{
	public int id;	//Just use it to have a reference to json
	/// <summary>
	/// Null marks a root node, which CheckAvailable treats as reachable and Update never re-places.
	/// </summary>
	public scr_SkillPoint myPreviousSkillPoint;	//The previous skill
}
