using UnityEngine;

/// <summary>
/// Timed obstacle spawned by an enemy. Its colliders stay off, and its warning shows, until the
/// spawner enables them.
/// </summary>
public class scr_NmeWall : MonoBehaviour
{
	public GameObject warning;

	public void EnableCollider(bool enable)
	{
		foreach (Collider col in GetComponentsInChildren<Collider>(true))
		{
			col.enabled = enable;
		}
		if (warning)
		{
			warning.SetActive(!enable);
		}
	}
}
