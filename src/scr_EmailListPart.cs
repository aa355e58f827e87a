using UnityEngine;

/// <summary>
/// One row of the email list: the player's email and a score.
/// </summary>
public class scr_EmailListPart : MonoBehaviour
{
	public UILabel label;
	public UILabel score;
}
