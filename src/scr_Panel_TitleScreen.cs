using System.Collections;
using LoF;
using UnityEngine;

/// <summary>
/// The title screen page, shown with the 3D character cards. Picking a character on the cards
/// leaves it: the first pick of Aeon while the tutorial is still to be played starts the
/// tutorial, any other pick opens the character selection on that character. The page slides out
/// with exitTween and is deleted; the cards stay for the character selection.
/// </summary>
public class scr_Panel_TitleScreen : MonoBehaviour
{
	public UITweener exitTween;
	public UIButton[] buttons;
	public GameObject optionsList;

	private bool _Leaving;

	void Start()
	{
		scr_PanelManager.Instance.GetOrAddPanel("3DCards_CharacterSelection");
	}

	/// <summary>
	/// Turns the title buttons off while another page (options, credits) is open over the title.
	/// </summary>
	public void EnableButton(bool enable)
	{
		foreach (UIButton button in buttons)
			button.isEnabled = enable;
	}

	/// <summary>
	/// Opens the list of options, or closes it when it is open.
	/// </summary>
	public void EnableOptionsList()
	{
		optionsList.SetActive(!optionsList.activeSelf);
	}

	public void StartGame(CharacterEnum character)
	{
		if (_Leaving)
			return;

		_Leaving = true;
		EnableButton(false);
		if (character == CharacterEnum.Aeon && scr_GameManager.Instance.CanStartTutorial())
		{
			scr_TitleScreen.GotoTutorial();
		}
		else
		{
			scr_PanelManager.Instance.AddPanel("CharacterSelection", true).GetComponent<scr_Panel_CharacterSelection>().StartWith(character);
		}
		StartCoroutine(LeaveCo());
	}

	private IEnumerator LeaveCo()
	{
		exitTween.ResetToBeginning();
		exitTween.PlayForward();
		while (exitTween.enabled)
			yield return null;

		scr_PanelManager.Instance.DeletePanel("TitleScreen", true);
	}
}
