using UnityEngine;

/// <summary>
/// A ghost of the avatar follows the shadow walk and hurts the enemies it goes through.
/// </summary>
[System.Serializable]
public class scr_MobilityDmgThrough : scr_PowerAreaDamage
{
	public GameObject avatarGhostPrefab;

	public scr_PlayerClone avatarGhost { get; set; }
}
