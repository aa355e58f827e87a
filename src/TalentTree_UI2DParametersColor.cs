using UnityEngine;

/// <summary>
/// The colours of one talent tree section: node states and the light of the 3D room.
/// </summary>
[System.Serializable]
public class TalentTree_UI2DParametersColor
{
	public Color activeColor = Color.white;
	public Color availableColor = Color.white;
	public Color inactiveColor = Color.grey;
	public Color underColor = Color.white;
	public Color lockedColor = Color.white;
	public Color lightRoomColor = Color.white;
}
