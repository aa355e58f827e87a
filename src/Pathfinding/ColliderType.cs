/*
 * Collider shapes for pathfinding: Sphere at 0, Capsule at 1, Ray at 2.
 */
namespace Pathfinding
{
    public enum ColliderType {
		Sphere,
		Capsule,
		Ray
	}
}
