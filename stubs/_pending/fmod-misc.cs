// Placeholders for engine types that the fmod-misc stand-ins need and that other branches own;
// this file goes away when those branches are merged.
namespace UnityEngine
{
	public class ScriptableObject : Object
	{
	}

	public class Rigidbody : Component
	{
		public Vector3 velocity { get; set; }
	}
}
