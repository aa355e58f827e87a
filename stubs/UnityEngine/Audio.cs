// Stand-in for the engine (UnityEngine): AudioClip, an asset that callers only hold. Nothing is played.
namespace UnityEngine
{
	public sealed class AudioClip : Object { }
}
