using UnityEngine;

/// <summary>
/// The aggro information of the level HUD, hidden once the fight it describes is over.
/// </summary>
public class scr_AggroPanel : MonoBehaviour
{
	public GameObject aggroInfo;

	public void HideAggroInfo()
	{
		aggroInfo.SetActive(false);
	}
}
