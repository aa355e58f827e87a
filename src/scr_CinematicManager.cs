/*
 * Picks the subtitle line for a cinematic from per-character, per-level lists. The level's main
 * line is preferred when the current character has not completed it, and a random line is chosen
 * otherwise.
 */
using System.Collections.Generic;
using LoF;
using UnityEngine;

public class scr_CinematicManager : MonoBehaviour
{
	public List<AvatarText> texts = new List<AvatarText>();
	public float subtitlesAdditionalTime = 0.15f;
	private static scr_CinematicManager _Instance;

	public static scr_CinematicManager Instance { get { return _Instance; } }

	private void Awake()
	{
		_Instance = this;
	}

	public CinematicText GetText()
	{
		// First time means the global LevelComplete stat for this level and character is zero or
		// less.
		return GetRandomText((int) scr_GOList.Instance.currentCharacter, scr_GameManager.levelIndex, scr_StatsManager.Instance.GetStat("LevelComplete_" + scr_GameManager.levelIndex, achievementPeriod.Global, scr_GOList.Instance.currentCharacter) <= 0);
	}

	public CinematicText GetRandomText(int character, int level, bool isFirstTime)
	{
		// Levels count from one, so level 3 reads list 2, while 0 and 1 both read list 0.
		level = Mathf.Max(0, level - 1);

		if (texts == null || texts.Count <= character || texts[character].texts == null || texts[character].texts.Count <= level || texts[character][level] == null || texts[character][level].texts.Count == 0)
		{
			// Any missing or empty list falls back to this fixed line.
			return new CinematicText {name = "I was wondering how much longer you'd stay on the run, Aeon. You made the right choice coming to the crucible of fats", duration = 5.75f};
		}

		List<CinematicText> possibleTexts = texts[character][level];

		for (int i = 0; i < possibleTexts.Count; i++)
		{
			if (possibleTexts[i].mainText && isFirstTime)
				return possibleTexts[i];
		}

		// Main lines can be drawn here too.
		int index = Random.Range(0, possibleTexts.Count);
		return possibleTexts[index];
	}
}
