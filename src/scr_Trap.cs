using UnityEngine;

/// <summary>
/// Marks the hidden trap a broken obstacle leaves. The hurting is done by the scr_Damager beside
/// it (damage name "Trap", which the avatar and the enemies tell apart); onlyInCombat makes the
/// obstacle switch the trap off outside combat.
/// </summary>
public class scr_Trap : MonoBehaviour
{
	public bool onlyInCombat;
}
