using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The art drawn on the side bars of wide screens. The art is picked by name among arts ("none",
/// or any name not there, leaves the bars plain); the saved choice is applied at start.
/// </summary>
public class scr_PanelSideBars : MonoBehaviour
{
	public List<Texture> arts = new List<Texture>();
	public UITexture leftBar;
	public UITexture rightBar;

	void Start()
	{
		ChangeArt(scr_SaveManager.instance.GetString("SideBarsArt", "none", true));
	}

	public void ChangeArt(string artName)
	{
		Texture art = arts.Find(t => t != null && t.name == artName);
		leftBar.mainTexture = art;
		rightBar.mainTexture = art;
		leftBar.enabled = art != null;
		rightBar.enabled = art != null;
	}
}
