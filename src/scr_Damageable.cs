using UnityEngine;

/// <summary>
/// Anything that hits can damage: enemies and destructible objects. Returns true when the hit
/// killed or broke it.
/// </summary>
public abstract class scr_Damageable : MonoBehaviour
{
	public abstract bool ReceiveDamage(LoF.HitData hData);
}
