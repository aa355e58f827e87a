/// <summary>
/// Normal is 0: an unset projectile is an enemy's ordinary shot, which hurts the avatar. Player
/// shots (fired or reflected by the avatar's side) hurt enemies.
/// </summary>
public enum enm_ProjectileType
{
	Normal,
	Player
}
