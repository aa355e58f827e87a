/*
 * Card UI for one fate in the story character-selection panel. Init fills the name and condition
 * labels from localization keys and the progress text from the unlocking achievement.
 * SetFateRevealed sets colors and icons and rebuilds the play button's click handlers: a click
 * sound always, and PlayFate only when revealed. PlayFate asks the parent panel to play the video
 * after delayBeforePlay.
 */
using UnityEngine;
using LoF;
using System;

public class scr_FateCardData : MonoBehaviour {
	public UISprite bgSprite;
	public GameObject lockSprite;
	public GameObject playSprite;
	public UIButton playButton;
	public UIButton playButtonController;
	public UILabel nameLabel;
	public UILabel conditionLabel;
	public UILabel conditionCountLabel;
	public GameObject newIcon;
	public Color[] bgColors;
	
	private CharacterEnum _MyCharacter;
	private bool _unlocked;

	public Color nameActiveColor = Color.white;
	public Color nameLockedColor = Color.grey;
	public Color clickDisabledColor = Color.red;

	public float delayBeforePlay = 1f;
	public scr_CharacterSelection_Story parentPanel {
		get;
		set;
	}
	public FateData data {
		get;
		set;
	}

	public void Init (scr_CharacterSelection_Story caller, FateData newData,CharacterEnum character)
	{
		_MyCharacter = character;
		parentPanel = caller;
		data = newData;
		//convert the fatename bk
		int fateIndex = Convert.ToInt32(data.uniqueName.Substring(data.uniqueName.Length-1,1)) - 1;
		nameLabel.text = Localization.Get ("Fate_Name_"+character+"_"+fateIndex);
		conditionLabel.text = Localization.Get ("Fate_Unlock_"+character+"_"+fateIndex);
		int currentScore = -1;
		int goal = 0;
		if (data.unlocker != null)
		{
			goal = data.unlocker.GetStatValue();
			currentScore = data.unlocker.GetStatGoal();
		}
		// The text reads GetStatValue()/GetStatGoal(), e.g. "3/5", and stays blank when the goal
		// is below 2. With no unlocker the values are 0 and -1, so the check below clears both
		// labels.
		if (currentScore < 2)
		{
			this.conditionCountLabel.text = string.Empty;
		}
		else
		{
			this.conditionCountLabel.text = goal + "/" + currentScore;
		}
		
		if (goal >= currentScore)
		{
			this.conditionCountLabel.text = string.Empty;
			this.conditionLabel.text = string.Empty;
		}

		if (data.videoIndex < 0)
		{
			playSprite.SetActive (false);
			lockSprite.SetActive (false);
		}
	}
	
	void Update()
	{
	}

	public void PlayFate()
	{
		if (_unlocked)
		{
			parentPanel.PlayVideo(data,delayBeforePlay);
			newIcon.SetActive (false);
		}
	}

	public void SetFateRevealed(bool revealed)
	{
		if (revealed)
		{
			// bgColors is indexed by the character's int value; hidden cards keep whatever color
			// they had before.
			bgSprite.color = bgColors[(int)this._MyCharacter];
		}
		nameLabel.color = revealed? nameActiveColor:nameLockedColor;
		lockSprite.SetActive (!revealed);
		playSprite.SetActive (revealed);
		playButton.pressed = revealed? Color.white:clickDisabledColor;
		playButtonController.pressed = revealed? Color.white:clickDisabledColor;
		_unlocked = revealed;
		// Clearing first keeps repeated calls from piling up duplicate handlers.
		playButton.onClick.Clear();
		EventDelegate EvDe_001 = new EventDelegate(delegate
		                                           {
															parentPanel.PlayClickSound();
		                                           });
		playButton.onClick.Add(EvDe_001);
		if (revealed)
		{
			EventDelegate EvDe = new EventDelegate(delegate
			                                       {
														PlayFate();
				                                   });
			playButton.onClick.Add(EvDe);
		}
	}
}
