using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The glyphs (relics): every relic of the game, the ones owned during the run and the one
/// equipped, which the avatar casts through Initiate, WaitForTarget and Reset.
/// </summary>
[System.Serializable]
public class scr_RelicManager
{
	public scr_RelicMultipleShot relicMultipleShot;
	public scr_RelicPathOfTheInitiate relicPathOfTheInitiate;
	public scr_RelicRetribution relicRetribution;
	public scr_RelicSnipe relicSnipe;
	public scr_RelicStunDart relicStunDart;
	public scr_RelicTimeBomb relicTimeBomb;
	public scr_RelicTurret relicTurret;
	public scr_RelicChains relicChains;
	public scr_RelicBasicChain relicBasicChain;
	public scr_RelicCrux relicCrux;
	public scr_RelicBoomerang relicBoomerang;
	public scr_RelicAmplifier relicAmplifier;
	public scr_RelicIAmMagic relicIAmMagic;

	public float minimumDelayBetweenGlyph;
	/// <summary>
	/// Relic damage bonus of each level, level 1 first.
	/// </summary>
	public float[] relicDamageBoost;
	/// <summary>
	/// Highest tier of the relics found on each level, level 1 first.
	/// </summary>
	public int[] maxTierByLevel;

	public bool needClickOnPC { get; set; }
	public bool relicAbilityStolen { get; set; }
	/// <summary>
	/// The relic cast: the equipped one, or a random one in a glitched-glyph room.
	/// </summary>
	public scr_Relic currentRelic { get; private set; }
	/// <summary>
	/// The relic given at the start of the run by a permanent unlock.
	/// </summary>
	public scr_Relic startRelic { get; set; }

	List<scr_Relic> _OwnedRelics = new List<scr_Relic>();
	scr_Relic _EquippedRelic;

	public bool glitchedRelic
	{
		get
		{
			scr_Room room = scr_GOList.Instance.currentActiveRoom;
			return room && room.myConfig.containModifier && room.myConfig.modifierType == LoF.modifierTypeEnum.GlitchedGlyph;
		}
	}

	public List<scr_Relic> GetAllPower()
	{
		return new List<scr_Relic>
		{
			relicBoomerang, relicMultipleShot, relicPathOfTheInitiate, relicRetribution, relicSnipe, relicStunDart,
			relicTimeBomb, relicTurret, relicChains, relicBasicChain, relicCrux, relicAmplifier, relicIAmMagic
		};
	}

	public List<scr_Relic> GetOwnedRelics()
	{
		return new List<scr_Relic>(_OwnedRelics);
	}

	/// <summary>
	/// New run: no relic owned but the start one, the first relic of the list or a random one.
	/// </summary>
	public void InitializeManager(bool chooseRandomRelic)
	{
		List<scr_Relic> all = GetAllPower();
		foreach (scr_Relic relic in all)
			relic.tier = 0;
		ClearOwnedRelics();
		relicAbilityStolen = false;
		SetActive(chooseRandomRelic ? all[Random.Range(0, all.Count)] : all[0], true, 1);
	}

	/// <summary>
	/// Replaces the start relic of the run.
	/// </summary>
	public void AddToActiveOnStart(string internalName)
	{
		startRelic = GetAllPower().Find(relic => relic.internalName == internalName);
		ClearOwnedRelics();
		SetActive(startRelic, true, 1);
	}

	/// <summary>
	/// Owns the relic, at tier at least, and equips it when asked.
	/// </summary>
	public void SetActive(scr_Relic relic, bool equip, int tier)
	{
		if (!_OwnedRelics.Contains(relic))
			_OwnedRelics.Add(relic);
		relic.tier = Mathf.Max(relic.tier, tier);

		if (equip)
		{
			_EquippedRelic = relic;
			currentRelic = relic;
			scr_StatsManager.Instance.AddEquipedRelic(relic);
		}
	}

	void ClearOwnedRelics()
	{
		foreach (scr_Relic relic in _OwnedRelics)
			relic.tier = 0;
		_OwnedRelics.Clear();
	}

	/// <summary>
	/// Id of a random relic with a random tier allowed on the current level.
	/// </summary>
	public int ChooseRelicAndTier()
	{
		return ChooseRelicID(maxTierByLevel[Mathf.Clamp(scr_GameManager.levelIndex - 1, 0, maxTierByLevel.Length - 1)]);
	}

	public int ChooseRelicID(int maxTier)
	{
		List<scr_Relic> all = GetAllPower();
		return all[Random.Range(0, all.Count)].GetUniqueId(Random.Range(1, Mathf.Max(1, maxTier) + 1));
	}

	public int GetCharges()
	{
		return currentRelic != null ? currentRelic.GetChargePerRoom() : 0;
	}

	public void Initiate()
	{
		currentRelic.Initiate();
	}

	public void WaitForTarget()
	{
		currentRelic.WaitForTarget();
	}

	public void Reset()
	{
		if (currentRelic != null)
			currentRelic.Reset();
	}

	/// <summary>
	/// In a glitched-glyph room each cast takes another random relic (wall relics only if the
	/// challenge allows them); elsewhere the equipped relic comes back.
	/// </summary>
	public void SwitchGlitchedRelic()
	{
		if (!glitchedRelic)
		{
			currentRelic = _EquippedRelic;
			return;
		}

		List<scr_Relic> candidates = GetAllPower().FindAll(relic => relic != currentRelic && (scr_ChallengeData.instance.useWallRelics || !(relic is scr_RelicWall)));
		currentRelic = candidates[Random.Range(0, candidates.Count)];
	}

	/// <summary>
	/// Owned relics are saved by index in GetAllPower; each tier above 1 adds the relic's name
	/// once to upgradedRelics.
	/// </summary>
	public void SaveState(scr_SaveState save)
	{
		List<scr_Relic> all = GetAllPower();
		save.glyphList = new List<int>();
		save.upgradedRelics = new List<string>();
		foreach (scr_Relic relic in _OwnedRelics)
		{
			save.glyphList.Add(all.IndexOf(relic));
			for (int t = 1; t < relic.tier; t++)
				save.upgradedRelics.Add(relic.internalName);
		}
		save.currentGlyph = all.IndexOf(_EquippedRelic);
	}

	public void LoadState(scr_SaveState save)
	{
		if (save.glyphList == null)
			return;

		List<scr_Relic> all = GetAllPower();
		ClearOwnedRelics();
		foreach (int index in save.glyphList)
		{
			scr_Relic relic = all[index];
			SetActive(relic, false, 1 + save.upgradedRelics.FindAll(name => name == relic.internalName).Count);
		}
		if (save.currentGlyph >= 0)
			SetActive(all[save.currentGlyph], true, 1);
	}
}
