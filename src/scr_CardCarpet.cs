using System.Collections;
using UnityEngine;

/// <summary>
/// The carpet the extra cards are laid on, cardPerScreen at a time in the cardPos slots. The
/// arrows (or a swipe on a card) page through them. busy is set while cards slide.
/// </summary>
public class scr_CardCarpet : MonoBehaviour
{
	public Transform[] cardPos;
	public int cardPerScreen = 4;
	public GameObject tapis;
	public GameObject panel;

	public bool carpetActive { get; private set; }
	public bool busy { get; private set; }
	public int currentLowestCardId { get; private set; }

	scr_CardTable _CardTable;

	void Awake()
	{
		_CardTable = GetComponentInParent<scr_CardTable>();
	}

	public void Show(bool show)
	{
		if (!show)
		{
			StartCoroutine(HideTapis());
			return;
		}
		carpetActive = true;
		currentLowestCardId = 0;
		tapis.SetActive(true);
		panel.SetActive(true);
		_CardTable.BringInExtraCards(0, cardPerScreen - 1, false);
		StartCoroutine(BusyCo(_CardTable.cardMovementTime));
	}

	public IEnumerator HideTapis()
	{
		busy = true;
		panel.SetActive(false);
		_CardTable.PutAwayExtraCards(currentLowestCardId, currentLowestCardId + cardPerScreen - 1, false);
		yield return new WaitForSeconds(_CardTable.putAwayDelay + _CardTable.cardMovementTime);
		tapis.SetActive(false);
		carpetActive = false;
		busy = false;
	}

	/// <summary>
	/// Hides the carpet at once, the extra cards going back under the deck.
	/// </summary>
	public void ForceHide()
	{
		StopAllCoroutines();
		carpetActive = false;
		busy = false;
		tapis.SetActive(false);
		panel.SetActive(false);
		_CardTable.ForcePutAwayExtraCards();
	}

	/// <summary>
	/// A carpet card is being entered: the carpet controls go away, the cards stay for the zoom.
	/// </summary>
	public void HidePanelExternal()
	{
		panel.SetActive(false);
	}

	public void ClickLeft()
	{
		ChangePage(-cardPerScreen);
	}

	public void ClickRight()
	{
		ChangePage(cardPerScreen);
	}

	/// <summary>
	/// The shown cards slide out on the side opposite the new ones, which slide in from the side
	/// paged to.
	/// </summary>
	void ChangePage(int step)
	{
		int lowest = currentLowestCardId + step;
		if (busy || lowest < 0 || lowest >= _CardTable.extraCards.Count)
		{
			return;
		}
		bool next = step > 0;
		_CardTable.PutAwayExtraCards(currentLowestCardId, currentLowestCardId + cardPerScreen - 1, !next);
		currentLowestCardId = lowest;
		_CardTable.BringInExtraCards(lowest, lowest + cardPerScreen - 1, next);
		StartCoroutine(BusyCo(_CardTable.putAwayDelay + _CardTable.cardMovementTime));
	}

	IEnumerator BusyCo(float time)
	{
		busy = true;
		yield return new WaitForSeconds(time);
		busy = false;
	}
}
