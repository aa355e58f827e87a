using UnityEngine;

/// <summary>
/// Base of the serialized sound lists read by LoF_AudioManager. Each list names its FMOD events;
/// the inspector may replace any of them.
/// </summary>
[System.Serializable]
public abstract class LoF_AudioList
{
	/// <summary>
	/// An item for the FMOD event at "event:/" + path. Persistent items keep one instance, so they
	/// can be stopped, paused or queried after they start; combat items follow combat_status.
	/// </summary>
	protected static LoF_AudioItem Event(string path, bool persistent = false, bool combat = false)
	{
		FMODAsset asset = ScriptableObject.CreateInstance<FMODAsset>();
		asset.path = "event:/" + path;
		asset.name = path;
		return new LoF_AudioItem { eventAsset = asset, playWithMemories = persistent, affectedByCombatStatus = combat };
	}
}
