using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The rewards unlocked by player level, one list per character; rewards[character][level] is
/// reached at that level.
/// </summary>
public class scr_LevelUnlockManager : MonoBehaviour
{
	public List<scr_Unlock> aeonRewards = new List<scr_Unlock>();
	public List<scr_Unlock> bigMoRewards = new List<scr_Unlock>();
	public List<scr_Unlock> mukaiRewards = new List<scr_Unlock>();
	public List<scr_Unlock> rasimovRewards = new List<scr_Unlock>();

	/// <summary>Indexed by CharacterEnum, so the lists follow its order.</summary>
	public List<List<scr_Unlock>> rewards = new List<List<scr_Unlock>>();

	void Awake()
	{
		rewards = new List<List<scr_Unlock>> { aeonRewards, bigMoRewards, mukaiRewards, rasimovRewards };
	}
}
