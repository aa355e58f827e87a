using System.Collections.Generic;
using LoF;
using UnityEngine;

/// <summary>
/// A stat row of the collection page: the global value of its stats added together, for one
/// character or for all.
/// </summary>
public class scr_CollectionStat : scr_CollectionStatItem
{
	public List<string> internalStatName = new List<string>();
	public CharacterEnum character = CharacterEnum.All;
	public UILabel valueLabel;

	/// <summary>
	/// Runs after the page has given the row its stats. The first stat names the row.
	/// </summary>
	void Start()
	{
		if (internalStatName.Count == 0)
			return;

		nameLabel.text = Localization.Get(internalStatName[0]) + (character == CharacterEnum.All ? string.Empty : " (" + character + ")");
		int total = 0;
		foreach (string stat in internalStatName)
			total += scr_StatsManager.Instance.GetStat(stat, achievementPeriod.Global, character);
		valueLabel.text = total.ToString();
	}
}
