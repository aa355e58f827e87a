/*
 * Fills the loading screen for the current level each time it is enabled. The trial and level name
 * labels come from keys built on scr_GameManager.levelIndex, followed by either a flavor quote
 * with its signature or a gameplay tip. Levels up to 3 use the first act background and flavor
 * color, and higher levels use the second. In tutorial windows the flavor area is cleared instead.
 * Pressing J steps through each flavor text and tip in turn.
 */
using LoF;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class scr_LoadingScreen : MonoBehaviour {

	public bool isTutorialWindow;

	public UITablePivot flavorTextTable;
	public UILabel trialLabel;
	public UILabel flavorTextLabel;
	public UILabel levelNameLabel;
	public UILabel characterNameLabel;
	public UILabel loadingLabel;
	public GameObject TapToContinueSection;
	public UISprite flavorPicture;
	public Color flavorColor;
	public Color flavorColorAct2;
	public Color tipColor;
	public int tipsQty;
	public int flavorPercentage;

	public GameObject Act1Background;
	public GameObject Act2Background;

	private UILabel _LevelNameLevelPanelLabel;
	private int _LastID;

	void OnEnable ()
	{
		// The level panel's name label is cached only if that panel exists; later writes check for
		// it.
		if (scr_PanelManager.Instance.GetPanelLevel ()) 
		{
			_LevelNameLevelPanelLabel = scr_PanelManager.Instance.GetPanelLevel ().levelNameLabel;
		}

		SetLoadingText();

		// Backgrounds are switched only outside tutorials.
		if (scr_GameManager.Instance.inTutorial == InTutorialEnum.NotInTutorial)
		{
			Act1Background.SetActive (scr_GameManager.levelIndex <= 3);
			Act2Background.SetActive (scr_GameManager.levelIndex > 3);
		}
	}

	public void SetToContinue ()
	{
		loadingLabel.gameObject.SetActive (false);
		TapToContinueSection.SetActive (true);
	}

	void Update () 
	{
		if (Input.GetKeyDown (KeyCode.J)) 
		{
			SetNextText ();
		}
	}

	public void EmptyText ()
	{
		trialLabel.text = string.Empty;
		flavorTextLabel.text = string.Empty;
		levelNameLabel.text = string.Empty;
	}

	private void SetLoadingText ()
	{
		int levelNumber = scr_GameManager.levelIndex;

		// Keys are concatenated with the index; for example, level 2 gives "Trial02" and
		// "Level_02_Name_Loading".
		trialLabel.text = Localization.Get("Trial0"+levelNumber);

		if (scr_GameManager.Instance.inTutorial != InTutorialEnum.CardsTutorial) 
		{
			if (_LevelNameLevelPanelLabel)
				_LevelNameLevelPanelLabel.text = Localization.Get("Level_0" + levelNumber + "_Name_Loading");
		}
		else 
		{
			if (_LevelNameLevelPanelLabel)
				_LevelNameLevelPanelLabel.text = string.Empty;
		}

		levelNameLabel.text = Localization.Get("Level_0" + levelNumber + "_Name_Loading");

		if (!isTutorialWindow) 
		{
			// A flavor text is forced on the first visit, when the stat is at most 1. Otherwise
			// Random.Range(0, 100) returns 0 to 99, so a flavorPercentage of 100 always picks
			// flavor and 0 always picks a tip.
			if (scr_StatsManager.Instance.GetStat ("LevelEntered_" + levelNumber, achievementPeriod.Global, CharacterEnum.All) <= 1 || Random.Range (0, 100) < flavorPercentage)
				SetFlavorText (0);
			else
				SetTipText (0);
		}
		else 
		{
			flavorTextLabel.text = string.Empty;
			flavorPicture.gameObject.SetActive (false);
			characterNameLabel.text = string.Empty;
		}


		// Repositioning is deferred a frame by RefreshTable.
		StartCoroutine (RefreshTable ());
	}

	private void SetNextText ()
	{
		// Cycles through 5 flavor texts, then tipsQty tips. With tipsQty 3 the cycle is 8 long,
		// and _LastID 6 gives value 6, shown as tip 2.
		int value = (_LastID % (5 + tipsQty));
		_LastID++;

		if (value < 5)
			SetFlavorText (value+1);
		else
			SetTipText (value-4);
	}

	private void SetFlavorText (int forcedID = 0)
	{
		// Zero means random; the integer Random.Range excludes its upper bound, giving ids 1 to 5.
		int flavorID = forcedID != 0 ? forcedID : Random.Range (1, 6);

		flavorTextLabel.fontStyle = FontStyle.BoldAndItalic;
		flavorTextLabel.text = Localization.Get ("Loading_Lvl_0" + scr_GameManager.levelIndex + "_Text"+flavorID);
		flavorTextLabel.color = scr_GameManager.levelIndex <= 3 ? flavorColor : flavorColorAct2;
		flavorPicture.gameObject.SetActive (false);
		characterNameLabel.gameObject.SetActive (true);
		characterNameLabel.fontStyle = FontStyle.BoldAndItalic;
		characterNameLabel.text = Localization.Get ("Loading_Lvl_0" + scr_GameManager.levelIndex + "_Text" + flavorID + "_Signature");
		characterNameLabel.color = scr_GameManager.levelIndex <= 3 ? flavorColor : flavorColorAct2;
	}

	private void SetTipText (int forcedID = 0)
	{
		// Random ids run from 1 to tipsQty.
		int tipID = forcedID != 0 ? forcedID : Random.Range (1, tipsQty+1);

		flavorTextLabel.fontStyle = FontStyle.Normal;
		flavorTextLabel.text = Localization.Get ("Loading_Tip"+tipID);
		flavorTextLabel.color = tipColor;
		flavorPicture.gameObject.SetActive (true);
		characterNameLabel.gameObject.SetActive (false);
	}

	private IEnumerator RefreshTable ()
	{
		// Waits one frame, so the table lays out after the text changes made this frame.
		yield return null;
		
		if (!isTutorialWindow)
			flavorTextTable.Reposition ();
	}

	public void SetTapToContinue ()
	{

	}

}
