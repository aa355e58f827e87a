/*
 * Holds the run-wide charge counters for the five card powers and keeps one scr_CardPowerButton
 * per power with a positive charge on the current card table. Counters change through AddPower,
 * ChargeUsed, RemovePower and the level setup, and UpdatePowerState then creates missing buttons
 * or passes each button its new charge. New buttons take the first free of five slots, which
 * selects the table's button emplacement. A lazily created singleton, kept across scene loads,
 * serves these calls, and a restart event clears its counters and buttons.
 */
using System.Collections.Generic;
using LoF;
using UnityEngine;

public class scr_CardPowerManager : MonoBehaviour
{
	#region "Variables"

	public GameObject						powerButtonPrefab;

	/// <summary>
	/// Set in OnDestroy so that instance returns null instead of building a new manager during
	/// shutdown.
	/// </summary>
	static bool								_ApplicationIsQuitting = false;
	static scr_CardPowerManager				_Instance;

	scr_CardTable							_CurrentTable;

	//this dict holds the current powers available for the game it is filled when a level is reached
	public Dictionary<cardPower, scr_CardPowerButton>	powers = new Dictionary<cardPower, scr_CardPowerButton>();
	//this holds the charges of the powers
	public int								bypassRoomCharge;
	public int								runeRevealerCharge;
	public int								changeCardCharge;
	public int								specialCardCharge;
	public int								compassCardCharge;

	public bool								randomPowerReady = false;
	public bool								cheating;
	bool									m_FirstPowerAdded = false;

	//horizontal stuff 
	cardPower[]						_slotAssignement = new cardPower[] 
	{
		cardPower.None,
		cardPower.None,
		cardPower.None,
		cardPower.None,
		cardPower.None	
	};

	#endregion

	/// <summary>
	/// Creates the manager on first access under the parent of the resource manager and marks it to
	/// survive scene loads.
	/// </summary>
	public static scr_CardPowerManager instance
	{
		get
		{
			if (_ApplicationIsQuitting)
			{
				return null;
			}

			if (_Instance == null)
			{
				GameObject go = new GameObject();
				_Instance = go.AddComponent<scr_CardPowerManager>();
				go.name = "CardPowerManager";
				go.transform.parent = scr_ResourceManager.Instance.transform.parent;

				DontDestroyOnLoad(go);
			}

			return _Instance;
		}
	}

	/// <summary>
	/// When no table is set, falls back to the card table of the current game state if that state
	/// is a scr_Level.
	/// </summary>
	public scr_CardTable currentTable 
	{
		get 
		{
			if (!_CurrentTable)
			{
				scr_Level level =  scr_GameManager.Instance.currentGameState as scr_Level;

				if (level != null)
				{
					_CurrentTable = level.cardTable;
				}
			}
			
			return _CurrentTable;
		}

		set 
		{
			_CurrentTable = value;
		}
	}

	void Awake()
	{
		scr_GameManager.Instance.onGameRestart += ResetGame;
	}

	/// <summary>
	/// Copies only the charge counters; buttons are rebuilt from them by the next UpdatePowerState.
	/// </summary>
	public void SaveState(scr_SaveState save)
	{
		save.bypassRoomCharge = bypassRoomCharge;
		save.changeCardCharge = changeCardCharge;
		save.specialCardCharge = specialCardCharge;
		save.compassCardCharge = compassCardCharge;
		save.runeRevealerCharge = runeRevealerCharge;
	}

	public void LoadState(scr_SaveState load)
	{
		bypassRoomCharge = load.bypassRoomCharge;
		changeCardCharge = load.changeCardCharge;
		specialCardCharge = load.specialCardCharge;
		compassCardCharge = load.compassCardCharge;
		runeRevealerCharge = load.runeRevealerCharge;
	}

	void OnDestroy()
	{
		_ApplicationIsQuitting = true;
	}

	public void CheatRandom()
	{
		AddPower(cardPower.RandomEffect);
		ProcessRandomPower();
		scr_Analytic.Instance.SetIsCheating();
	}

	public void Cheat()
	{
		AddPower(cardPower.BypassCard);
		AddPower(cardPower.BossRuneRevealer);
		AddPower(cardPower.Compass);
		cheating = true;
		scr_Analytic.Instance.SetIsCheating();
		powers[cardPower.BypassCard].PowerShowChanged();
		powers[cardPower.BossRuneRevealer].PowerShowChanged();
		powers[cardPower.Compass].PowerShowChanged();
	}

	/// <summary>
	/// Starts a level with an empty button dictionary and free slots; the change card charge comes
	/// from the avatar passive, the special card gets 1 charge when its passive is active, and the
	/// rune revealer count is set on level index 1 only.
	/// </summary>
	public void ConfigureForNewLevel(scr_CardTable table)
	{
		currentTable = table;

		randomPowerReady = false;
		powers = new Dictionary<cardPower, scr_CardPowerButton>();
		ClearAssignement();

		changeCardCharge = scr_GOList.Instance.GetCurrentAvatarScript().passive.changeCard.IsActive ? scr_GOList.Instance.GetCurrentAvatarScript().passive.changeCard.charge : 0;
		specialCardCharge = scr_GOList.Instance.GetCurrentAvatarScript().passive.specialCard.IsActive ? 1 : 0;

		if(scr_GameManager.levelIndex == 1 && scr_PowerInfoManager.instance.passive.mukaiExtraBossReveal.IsActive)
		{
			runeRevealerCharge = scr_PowerInfoManager.instance.passive.mukaiExtraBossReveal.bossRevealQuantity;
		}

		UpdatePowerState(true);
	}

	/// <summary>
	/// Refreshes buttons with delayed effects, then fires a pending random effect.
	/// </summary>
	public void ConfigureReturnedToTable()
	{
		if (!currentTable)
		{
			return;
		}

		UpdatePowerState(true);

		ProcessRandomPower();
	}

	/// <summary>
	/// randomPowerReady is cleared before starting so the effect runs once per
	/// AddPower(RandomEffect).
	/// </summary>
	void ProcessRandomPower()
	{
		if (!randomPowerReady)
		{
			return;
		}
		
		randomPowerReady = false;
		scr_CardRandomEffect random = new scr_CardRandomEffect();
		random.StartPower(currentTable);
	}

	public void UpdatePowerState(bool delayedFx)
	{
		// Skipped while the table has DelayStuff set; the charges stay stored and show on a later
		// call.
		if (!currentTable || currentTable.DelayStuff)
		{
			return;
		}

		UpdatePower(cardPower.ChangeCard, changeCardCharge, delayedFx);
		UpdatePower(cardPower.SpecialCard, specialCardCharge, delayedFx);
		UpdatePower(cardPower.BypassCard, bypassRoomCharge, delayedFx);
		UpdatePower(cardPower.Compass, compassCardCharge, delayedFx);
		UpdatePower(cardPower.BossRuneRevealer, runeRevealerCharge, delayedFx);
	}

	/// <summary>
	/// Returns the first free slot, or -1 when all five are taken; with slots [ChangeCard, None,
	/// None, None, None], Compass gets slot 1.
	/// </summary>
	int Assign(cardPower power)
	{
		for (int i = 0; i < _slotAssignement.Length; i++)
		{
			if (_slotAssignement[i] == cardPower.None)
			{
				_slotAssignement[i] = power;
				return i;
			}
		}
		
		return -1;
	}

	void Unassign(cardPower power)
	{
		for (int i = 0; i < _slotAssignement.Length; i++)
		{
			if (_slotAssignement[i] == power)
			{
				_slotAssignement[i] = cardPower.None;
				break;
			}
		}
	}

	void ClearAssignement()
	{
		for (int i = 0; i < _slotAssignement.Length; i++)
		{
			_slotAssignement[i] = cardPower.None;
		}
	}

	/// <summary>
	/// Creates a button only for a power with a positive charge and no button yet, placed at the
	/// emplacement of its assigned slot; an existing button just receives the new charge, even
	/// zero.
	/// </summary>
	void UpdatePower(cardPower power, int charge, bool delayedFx)
	{
		if (!powers.ContainsKey(power) && charge > 0)
		{
			// create
			GameObject instance = (GameObject)Instantiate(scr_ResourceManager.Instance.GetPanelFromRes("Panel_PowerButton"));

			int i = Assign(power);

			instance.transform.position = currentTable.powerButtonEmplacement[i].transform.position;
			instance.transform.parent = currentTable.transform;
			instance.transform.localScale = Vector3.one;
			instance.transform.localRotation = Quaternion.identity;

			powers.Add(power, instance.GetComponent<scr_CardPowerButton>());
			powers[power].Init(power, charge);
		}
		else if (powers.ContainsKey(power))
		{
			powers[power].UpdateCharge(charge, delayedFx);
		}
	}

	public void PowerShowChanged(cardPower type)
	{
		if (powers.ContainsKey(type))
		{
			powers[type].PowerShowChanged();
		}
	}

	/// <summary>
	/// Does nothing while the avatar is dead. Destroys the button and frees its slot; only the two
	/// skill powers also have their stored charge zeroed.
	/// </summary>
	public void RemovePower(cardPower cardPower)
	{
		if(scr_GOList.Instance.GetCurrentAvatarScript().GetDeath())
		{
			return;
		}

		if (powers.ContainsKey(cardPower))
		{
			if (powers[cardPower] && powers[cardPower].gameObject)
			{
				Destroy(powers[cardPower].gameObject);
			}

			powers.Remove(cardPower);
			Unassign(cardPower);
		}

		if (cardPower == cardPower.ChangeCard)
		{
			changeCardCharge = 0;
		}

		if (cardPower == cardPower.SpecialCard)
		{
			specialCardCharge = 0;
		}
	}

	/// <summary>
	/// Special card use records no per-type stat, but every use counts toward CardPowerUsed_Any;
	/// the refresh uses no delayed effects.
	/// </summary>
	public void ChargeUsed(cardPower cardPower)
	{
		switch (cardPower)
		{
			case cardPower.BossRuneRevealer:
				runeRevealerCharge--;
				scr_StatsManager.Instance.AddStat("CardPowerUsed_BossRuneRevealer", 1);
			break;

			case cardPower.BypassCard:
				bypassRoomCharge--;
				scr_StatsManager.Instance.AddStat("CardPowerUsed_BypassCard", 1);
			break;

			case cardPower.ChangeCard:
				changeCardCharge--;
				scr_StatsManager.Instance.AddStat("CardPowerUsed_ChangeCard", 1);
			break;

			case cardPower.SpecialCard:
				specialCardCharge--;
			break;

			case cardPower.Compass:
				compassCardCharge--;
				scr_StatsManager.Instance.AddStat("CardPowerUsed_Compass", 1);
			break;
		}
		
		scr_StatsManager.Instance.AddStat("CardPowerUsed_Any", 1);

		UpdatePowerState(false);
	}

	/// <summary>
	/// Only the three item powers and the random effect are accepted; any other type logs an error
	/// and returns without a refresh.
	/// </summary>
	public void AddPower(cardPower cardPower)
	{
		switch (cardPower)
		{
			case cardPower.BypassCard:
				bypassRoomCharge++;
				LoF_AudioUtilities.PlaySFX(LoF_AudioManager.Instance.uiSFX.cardNewPowerAppear);
			break;

			case cardPower.BossRuneRevealer:
				runeRevealerCharge++;
				LoF_AudioUtilities.PlaySFX(LoF_AudioManager.Instance.uiSFX.cardNewPowerAppear);
			break;

			case cardPower.Compass:
				compassCardCharge++;
				LoF_AudioUtilities.PlaySFX(LoF_AudioManager.Instance.uiSFX.cardNewPowerAppear);
			break;

			case cardPower.RandomEffect:
				randomPowerReady = true;
			break;

			default:
				Debug.LogError("Card Power not supported  : " + cardPower);
			return;
		}

		// don't show the power if we are in the gym
		if (scr_GameManager.Instance.currentGameState.currentLevelState == inGameState.Gym) 
		{
			return;
		}

		UpdatePowerState(false);
	}

	/// <summary>
	/// Bound to the game restart event in Awake; resets four counters and drops the button
	/// references and slot assignments.
	/// </summary>
	void ResetGame()
	{
		bypassRoomCharge = 0;
		changeCardCharge = 0;
		compassCardCharge = 0;
		runeRevealerCharge = 0;
		
		powers = new Dictionary<cardPower, scr_CardPowerButton>();
		ClearAssignement();
	}
}
