using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The relic (glyph) panel of the talent tree and how it was opened.
/// </summary>
[System.Serializable]
public class TalentTree_RelicPanelParameters
{
	public GameObject relicPanelContainer;
	public RelicPanel relicPanelScript;
	public bool isDisplayed;
	public bool isFromRelicHudButton;

	[System.Serializable]
	public class RelicPanel
	{
		public UILabel relicNameLabel;
		public UILabel relicDefinitionLabel;
		public UILabel relicNarrationLabel;
		public List<GameObject> charges = new List<GameObject>();

		/// <summary>
		/// Shows one charge mark per charge; marks past the last one are hidden.
		/// </summary>
		public void SetCharges(int count)
		{
			for (int i = 0; i < charges.Count; i++)
			{
				charges[i].SetActive(i < count);
			}
		}
	}
}
