using System.Collections;
using LoF;
using UnityEngine;

/// <summary>
/// Base of the character selection tabs. A tab shows the current character. Coming from a tab on
/// the left it slides in from the right (and the other way round); deselected, it slides out to the
/// side given and hides. Subclasses fill it in Init.
/// </summary>
public class scr_CharacterSelection_Tab : MonoBehaviour
{
	public UILabel titleLabel;
	public float slideDistance = 400f;
	public float slideDuration = 0.2f;

	/// <summary>Set by the panel while this tab is the one shown.</summary>
	public bool focused;

	protected CharacterEnum _CurrCharacter;

	private Vector3 _HomePosition;
	private bool _HomeSet;

	public virtual void SwitchToThis(CharacterEnum character, bool isFromLeft)
	{
		SwitchCharacter(character);
		if (gameObject.activeInHierarchy)
			Slide(isFromLeft ? slideDistance : -slideDistance, 0f, false);
	}

	public virtual void Deselect(bool isLeft)
	{
		focused = false;
		if (gameObject.activeInHierarchy)
			Slide(0f, isLeft ? -slideDistance : slideDistance, true);
	}

	public virtual void SwitchCharacter(CharacterEnum character)
	{
		_CurrCharacter = character;
		Init();
	}

	/// <summary>
	/// Titles the tab with the character's name; subclasses change it as they need.
	/// </summary>
	public virtual void Init()
	{
		titleLabel.text = Localization.Get("Character_" + (int)_CurrCharacter);
	}

	private void Slide(float fromOffset, float toOffset, bool hideAtEnd)
	{
		if (!_HomeSet)
		{
			_HomePosition = transform.localPosition;
			_HomeSet = true;
		}
		StopAllCoroutines();
		StartCoroutine(SlideCo(fromOffset, toOffset, hideAtEnd));
	}

	private IEnumerator SlideCo(float fromOffset, float toOffset, bool hideAtEnd)
	{
		for (float t = 0f; t < 1f; t += Time.unscaledDeltaTime / slideDuration)
		{
			transform.localPosition = _HomePosition + Vector3.right * Mathf.Lerp(fromOffset, toOffset, t);
			yield return null;
		}
		transform.localPosition = _HomePosition + Vector3.right * toOffset;
		if (hideAtEnd)
		{
			transform.localPosition = _HomePosition;
			gameObject.SetActive(false);
		}
	}
}
