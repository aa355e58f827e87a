using System.Collections;
using UnityEngine;

/// <summary>
/// The deck of extra cards on the table. A click shows or hides the carpet of extra cards; FX tell
/// the player that the deck received a card.
/// </summary>
public class scr_CardDeck : MonoBehaviour
{
	public GameObject changedFX;
	public GameObject interestFX;
	public float interestTime = 1f;

	scr_CardTable _CardTable;

	void Awake()
	{
		_CardTable = GetComponentInParent<scr_CardTable>();
	}

	void OnClick()
	{
		if (!scr_PanelManager.Instance.LockButtons())
		{
			return;
		}
		if (_CardTable.ShowExtraCards(!IsShown()) && IsShown())
		{
			DeckShowChanged(false);
		}
	}

	public bool IsShown()
	{
		return _CardTable._ExtraCardsShown;
	}

	/// <summary>
	/// The carpet was hidden without the deck being clicked.
	/// </summary>
	public void ForceHideCarpet()
	{
		_CardTable._ExtraCardsShown = false;
	}

	/// <summary>
	/// Shows (or hides) the mark telling that the deck holds a new card.
	/// </summary>
	public void DeckShowChanged(bool show = true)
	{
		changedFX.SetActive(show);
	}

	public void DeckShowInterest()
	{
		StartCoroutine(DeckShowInterestCo());
	}

	IEnumerator DeckShowInterestCo()
	{
		interestFX.SetActive(false);
		interestFX.SetActive(true);
		yield return new WaitForSeconds(interestTime);
		interestFX.SetActive(false);
	}
}
