using System.Collections.Generic;
using LoF;
using UnityEngine;

/// <summary>
/// The Story tab: one card per fate of the character. Unlocked fates can be watched; showing them
/// here marks them as seen, which clears the tab's "new" notice.
/// </summary>
public class scr_CharacterSelection_Story : scr_CharacterSelection_Tab
{
	public GameObject fateCardPrefab;
	public UITable fateTable;

	private readonly List<scr_FateCardData> _Cards = new List<scr_FateCardData>();

	public override void Init()
	{
		base.Init();

		foreach (scr_FateCardData card in _Cards)
			Destroy(card.gameObject);
		_Cards.Clear();

		foreach (FateData fate in FateManager.Instance.GetAllFates()[(int)_CurrCharacter])
		{
			scr_FateCardData card = NGUITools.AddChild(fateTable.gameObject, fateCardPrefab).GetComponent<scr_FateCardData>();
			card.Init(this, fate, _CurrCharacter);

			bool unlocked = FateManager.Instance.IsFateUnlocked(fate);
			card.SetFateRevealed(unlocked);

			string seenKey = "newFateShown_" + _CurrCharacter + "_" + fate.uniqueName;
			card.newIcon.SetActive(unlocked && !scr_SaveManager.instance.GetBool(seenKey, false, false));
			if (unlocked && gameObject.activeInHierarchy)
				scr_SaveManager.instance.SetBool(seenKey, true, false);

			_Cards.Add(card);
		}
		fateTable.Reposition();
	}

	/// <summary>
	/// The character selection is hidden while the fate plays and shown again when it ends.
	/// </summary>
	public void PlayVideo(FateData fate, float delayBeforePlay)
	{
		scr_GameManager.Instance.StartCoroutine(scr_FateVideoManager.Instance.PlayFate(fate.videoIndex, delayBeforePlay, FateEnded));
	}

	public void PlayClickSound()
	{
		LoF_AudioUtilities.PlaySFX(LoF_AudioManager.Instance.uiSFX.menuButton, false);
	}

	private void FateEnded()
	{
		scr_PanelManager.Instance.UnhidePanel("CharacterSelection");
		scr_PanelManager.Instance.blackSlider.HideSlider(false);
	}
}
