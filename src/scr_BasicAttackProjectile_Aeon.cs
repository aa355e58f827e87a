/*
 * Basic-attack projectile with no behaviour added to the base class.
 */
using Random = UnityEngine.Random;

public class scr_BasicAttackProjectile_Aeon : scr_BasicAttackProjectile {
}
