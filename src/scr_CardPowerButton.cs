/*
 * Drives one on-screen card power button: it builds the matching power object for its cardPower
 * type, shows the charge count and an icon whose variant reflects the state, and handles presses
 * from the pointer or the Cancel input. A press checks charge and usability, ends any running
 * power on the table, then either starts the power at once or, for the boss rune revealer and the
 * compass, first shows a Yes/No confirmation panel. While a power runs, onUse is true and a second
 * press cancels it; Used hands the spent charge back to scr_CardPowerManager. Charge changes while
 * the button is inactive are animated when it is re-enabled.
 */
using System.Collections;
using LoF;
using UnityEngine;

public class scr_CardPowerButton : MonoBehaviour
{
	#region "Variables"

	/// <summary>
	/// Taken from the current level in Awake, so it is set before Init builds the power object that
	/// receives it.
	/// </summary>
	scr_CardTable _CardTable;
	public scr_CardPower	power;
	public cardPower		type;
	/// <summary>
	/// Last type passed to Init; Update compares it with the public type so a changed type re-runs
	/// Init.
	/// </summary>
	cardPower				_TypeLookup;
	public bool 			onUse;
	public int				charge;
	/// <summary>
	/// True for bypass, rune revealer and compass; picks the item-style charge text and allows
	/// deletion at zero charge.
	/// </summary>
	bool					_IsItemType;
	string					_SpriteName;

	//visuals
	public UISprite			sprite;
	public UILabel			chargeLabel;
	public GameObject 		spawnFX;
	public GameObject 		changedFX;
	public GameObject 		cancelSprite;
	/// <summary>
	/// Points at the pushed effect chosen by Init for the current type; stays null until Init runs,
	/// hence the check in OnDisable.
	/// </summary>
	GameObject				_PushedFX;
	public GameObject 		changePushedFX;
	public GameObject 		byPassPushedFX;
	public GameObject 		compassPushedFX;
	public GameObject 		mysteryPushedFX;
	public GameObject 		revealerPushedFX;

	/// <summary>
	/// Charge value the label last showed; OnEnable compares it with charge to decide whether to
	/// animate.
	/// </summary>
	int						_ShownCharges;
	/// <summary>
	/// Set while a confirmation panel is open so the Cancel input in Update does not also toggle
	/// the power.
	/// </summary>
	bool					_confirmationShown;
	//charge label bubble effect
	public float			bubbleDelayBeforeChange = 0.5f;
	public float			bubbleDelayAfterChange = 0.25f;
	public int				normalFontSize = 60;
	public int				bubbleEffectFontSize = 120;

	#endregion

	void Awake()
	{
		_CardTable = scr_ResourceManager.Instance.currentLevel.cardTable;
	}	

	/// <summary>
	/// Runs as a coroutine: the spawn effect is hidden after 2 seconds by StopFxIn, and changedFX
	/// is turned off after 1 second.
	/// </summary>
	IEnumerator Start()
	{
		spawnFX.SetActive(true);
		StopFxIn(2f);

		//this is a small hack to prevent the power (re) appears message everytime the table is activated
		yield return new WaitForSeconds(1);
		changedFX.SetActive(false);
	}	

	void Update()
	{
		if (type != _TypeLookup)
		{
			Init(type);
		}
		//update icons for other frames
		if (Time.frameCount % 6 == (int)type)
		{
			SetIconSprite();
		}
		
		Rewired.Player player = Rewired.ReInput.players.GetPlayer(0);

		// The Cancel input acts like a press only while the power is running, which makes OnClick
		// take its cancel branch.
		if (player.GetButtonDown("Cancel") && onUse && !_confirmationShown)
		{
			OnClick();
		}
	}

	void OnEnable()
	{
		// UpdateChargeUI does nothing while the object is inactive, so a charge changed meanwhile
		// leaves _ShownCharges behind and is revealed here after 0.5 seconds with the changed
		// effect.
		if(chargeLabel.text != string.Empty && _ShownCharges != charge)
		{
			float delay = 0.5f;
			StartCoroutine(UpdateChargeAndShow(delay));
		}
		else
		{
			UpdateUI();
		}
	}

	void OnDisable()
	{
		spawnFX.SetActive(false);
		changedFX.SetActive(false);

		if (_PushedFX)
		{
			_PushedFX.SetActive(false);
		}
	}

	/// <summary>
	/// Sets charge before Init so that UpdateChargeUI formats the new count.
	/// </summary>
	public void Init(cardPower powerToUse, int newCharge)
	{
		charge = newCharge;

		Init(powerToUse);
		
		UpdateChargeUI();
	}

	/// <summary>
	/// Each case builds a new power object bound to this button and the table, and picks the base
	/// icon name and pushed effect; only the two skill types play the appear sound. An unsupported
	/// type logs an error and keeps the previous power and sprite name.
	/// </summary>
	public void Init(cardPower powerToUse)
	{
		type = powerToUse;

		_TypeLookup = type;

		switch (powerToUse) 
		{
			case cardPower.ChangeCard:
				_IsItemType = false;
				power = new scr_CardChange(_CardTable, this);
				_SpriteName = "ChangeDiffIcon";
				_PushedFX = changePushedFX;

				LoF_AudioUtilities.PlaySFX(LoF_AudioManager.Instance.uiSFX.cardNewPowerAppear);
			break;
			case cardPower.SpecialCard:
				_IsItemType = false;
				power = new scr_CardSpecial(_CardTable, this);
				_SpriteName = "ChangeToMysteryCard";
				_PushedFX = mysteryPushedFX;

				LoF_AudioUtilities.PlaySFX(LoF_AudioManager.Instance.uiSFX.cardNewPowerAppear);
			break;
			case cardPower.BypassCard:
				_IsItemType = true;
				power = new scr_CardBypass(_CardTable, this);
				_SpriteName = "Bypass";
				_PushedFX = byPassPushedFX;
			break;
			case cardPower.BossRuneRevealer:
				_IsItemType = true;
				power = new scr_CardBossRuneRevealer(_CardTable, this);
				_SpriteName = "RevealBossCard";
				_PushedFX = revealerPushedFX;
			break;
			case cardPower.Compass:
				_IsItemType = true;
				power = new scr_CardCompass(_CardTable, this);
				_SpriteName = "Compass";
				_PushedFX = compassPushedFX;
			break;
			default:
				Debug.LogError("Unsupported Type : " + powerToUse);
			break;
		}

		sprite.spriteName = _SpriteName;
	}

	/// <summary>
	/// Clears the in-use state, then lets the manager decrement the stored charge, which refreshes
	/// this button through UpdatePowerState.
	/// </summary>
	public void Used()
	{
		SetOnUse(false);
		scr_CardPowerManager.instance.ChargeUsed(type);
	}

	public void Cancelled()
	{
		if (onUse)
		{
			onUse = false;
			SetOnUse(false);
		}
	}

	/// <summary>
	/// Checked in order: the panel manager's button lock, an empty charge, then the power's own
	/// usability test on the table's cards; each failure returns early, the last two with the
	/// empty-tap sound.
	/// </summary>
	void OnClick()
	{
		if (!scr_PanelManager.Instance.LockButtons())
		{
			return;
		}

		if(charge == 0)
		{
			LoF_AudioUtilities.PlaySFX(LoF_AudioManager.Instance.uiSFX.cardTapEmpty);
			return;
		}

		if (!power.TestPowerUsability(_CardTable.cards))
		{
			SetIconGrey();
			LoF_AudioUtilities.PlaySFX(LoF_AudioManager.Instance.uiSFX.cardTapEmpty);
			return;
		}

		if (!onUse)
		{
			LoF_AudioUtilities.PlaySFX(LoF_AudioManager.Instance.uiSFX.cardPowerClick);

			// Ends any power already running on the table before this one starts.
			_CardTable.ForceEndPower();
			// If the pushed effect is still active, its particles are replayed instead, since
			// activating it again would not restart it.
			if (_PushedFX.activeSelf)
			{
				_PushedFX.GetComponentInChildren<ParticleSystem>().Play();
			}
			else
			{
				_PushedFX.SetActive(true);
			}
			

			// The revealer and compass wait for confirmation: the button shows as in use at once,
			// and the power only starts from the Yes callback, while No restores the idle state.
			if (power is scr_CardBossRuneRevealer)
			{
				SetOnUse(true);

				_confirmationShown = true;

				scr_PanelConfirmation panelConfirmation = scr_PanelManager.Instance.GetOrAddPanel("ConfirmUseBossRevealer").GetComponent<scr_PanelConfirmation>();

				EventDelegate ok = new EventDelegate(delegate() {
					if (scr_PanelManager.Instance.LockButtons())
					{
						// do action
						power.StartPower();

						LoF_AudioUtilities.PlaySFX(LoF_AudioManager.Instance.uiSFX.cardPowerCardSelection);

						scr_PanelManager.Instance.DeletePanel("ConfirmUseBossRevealer", true);

						_confirmationShown = false;
					}
					
				});

				EventDelegate cancel = new EventDelegate(delegate() {
					if (scr_PanelManager.Instance.LockButtons())
					{
						SetOnUse(false);

						LoF_AudioUtilities.PlaySFX(LoF_AudioManager.Instance.uiSFX.cardPowerClose);

						scr_PanelManager.Instance.DeletePanel("ConfirmUseBossRevealer", true);

						_confirmationShown = false;
					}
				});

				panelConfirmation.buttonYes.onClick.Add(ok);
				panelConfirmation.buttonNo.onClick.Add(cancel);

				return;
			}
			else if (power is scr_CardCompass)
			{
				SetOnUse(true);

				_confirmationShown = true;

				scr_PanelConfirmation panelConfirmation = scr_PanelManager.Instance.GetOrAddPanel("Confirm").GetComponent<scr_PanelConfirmation>();
				panelConfirmation.label.text = Localization.Get("ConfirmUseCompass");

				EventDelegate ok = new EventDelegate(delegate() {
					if (scr_PanelManager.Instance.LockButtons())
					{
						// do action
						power.StartPower();

						LoF_AudioUtilities.PlaySFX(LoF_AudioManager.Instance.uiSFX.cardPowerCardSelection);
						
						scr_PanelManager.Instance.DeletePanel("Confirm", true);

						_confirmationShown = false;
					}
					
				});

				EventDelegate cancel = new EventDelegate(delegate() {
					if (scr_PanelManager.Instance.LockButtons())
					{
						SetOnUse(false);

						LoF_AudioUtilities.PlaySFX(LoF_AudioManager.Instance.uiSFX.cardPowerClose);

						scr_PanelManager.Instance.DeletePanel("Confirm", true);

						_confirmationShown = false;
					}
				});

				panelConfirmation.buttonYes.onClick.Add(ok);
				panelConfirmation.buttonNo.onClick.Add(cancel);

				return;
			}
			// Other powers start immediately and the button switches to its in-use look.
			power.StartPower();
			
			SetOnUse(true);
		}
		else
		{
			// Pressing while in use cancels the running power.
			LoF_AudioUtilities.PlaySFX(LoF_AudioManager.Instance.uiSFX.cardPowerClose);
			power.CancelPower();
		}
	}

	/// <summary>
	/// Any hover while the spawn effect is visible stops its particles and hides it after 1 second.
	/// </summary>
	void OnHover(bool isOver)
	{
		if (!spawnFX.activeSelf)
		{
			return;
		}

		ParticleSystem particles = spawnFX.GetComponent<ParticleSystem>();
		if (particles)
		{
			particles.Stop(true);
		}
		StopFxIn(1f);
	}

	void StopFxIn(float delay)
	{
		StartCoroutine(StopFxCo(delay));
	}

	IEnumerator StopFxCo(float delay)
	{
		yield return new WaitForSeconds(delay);
		spawnFX.SetActive(false);
	}

	public void PowerShowChanged()
	{
		StartCoroutine(SetChangedFXCo());
	}

	IEnumerator SetChangedFXCo()
	{
		changedFX.SetActive(true);
		yield return new WaitForSeconds(1.0f);
		changedFX.SetActive(false);
	}

	void SetOnUse(bool newOnUse)
	{
		onUse = newOnUse;
		cancelSprite.SetActive(onUse);
		SetIconSprite();
	}

	/// <summary>
	/// Icon priority: red suffix while in use, grey suffix when charge is 0 or the power cannot be
	/// used on the current cards, otherwise the base sprite name.
	/// </summary>
	void SetIconSprite()
	{
		if (onUse)
		{
			SetIconUsed();
		}
		else if (charge == 0 || !power.TestPowerUsability(_CardTable.cards))
		{
			SetIconGrey();
		}
		else
		{
			SetIconNormal();
		}
	}

	void SetIconUsed()
	{
		if (sprite)
		{
			sprite.spriteName = _SpriteName + "Red"; 
		}
	}

	void SetIconGrey()
	{
		if (sprite)
		{
			sprite.spriteName = _SpriteName + "Grey"; 
		}
	}

	void SetIconNormal()
	{
		if (sprite)
		{
			sprite.spriteName = _SpriteName; 
		}
	}

	/// <summary>
	/// Waits, plays the changed effect for 1 second, then refreshes the label and icon.
	/// </summary>
	IEnumerator UpdateChargeAndShow(float delay)
	{
		yield return new WaitForSeconds(delay);
		PowerShowChanged();
		UpdateUI();
	}

	public void UpdateUI()
	{
		UpdateChargeUI();
		SetIconSprite();
	}

	void UpdateChargeUI()
	{
		if(!gameObject.activeInHierarchy)
		{
			return;
		}

		chargeLabel.text = string.Format(Localization.Get((_IsItemType) ? "CardPowersItemCharge" : "CardPowersSkillCharge"), charge);
		_ShownCharges = charge;
	}
		
	/// <summary>
	/// Returns at once while the object is inactive in the hierarchy. An unchanged charge refreshes
	/// at once; a changed one animates after 0.75 seconds, or 1.75 seconds while the tower table's
	/// extra card deck is shown, or with no wait when delayedFx is false.
	/// </summary>
	public void UpdateCharge(int newCharge, bool delayedFx)
	{
		if(!gameObject.activeInHierarchy)
		{
			return;
		}

		bool needUpdate = newCharge != charge;

		charge = newCharge;

		if(!needUpdate)
		{
			UpdateUI();
		}
		if(needUpdate)
		{
			float delay = 0.75f;

			if (scr_PanelManager.Instance.Get3DKit("Tower").GetComponent<scr_CardTable>().extraCardDeck.IsShown())
			{
				delay = delay + 1;
			}

			StartCoroutine(UpdateChargeAndShow((delayedFx) ? delay : 0f));
		}
	}

	/// <summary>
	/// Only item-type powers report true, and only at zero charge; skill powers keep their button
	/// when empty.
	/// </summary>
	public bool CheckForDeletion()
	{
		if (charge == 0)
		{
			return _IsItemType;
		}
		return false;
	}

	/// <summary>
	/// Shows the bigger font, swaps the label to goal after bubbleDelayBeforeChange, then restores
	/// the normal size after bubbleDelayAfterChange; both waits use unscaled time so they run while
	/// the game is paused.
	/// </summary>
	IEnumerator BubbleEffectAndChangeAmount(int goal)
	{
		chargeLabel.fontSize = bubbleEffectFontSize;

		//wait the wanted time before changing label value
		float timer = bubbleDelayBeforeChange;
		while (timer >= 0)
		{
			yield return null;
			timer -= Time.unscaledDeltaTime;
		}
		chargeLabel.text = goal.ToString();

		//wait the wanted time before returning to normal size
		timer = bubbleDelayAfterChange;
		while (timer >= 0)
		{
			yield return null;
			timer -= Time.unscaledDeltaTime;
		}
		chargeLabel.fontSize = normalFontSize;
	}
}
