using UnityEngine;

/// <summary>
/// Keeps an effect parented to a moving object at the parent's position plus offset, without
/// turning with the parent.
/// </summary>
public class scr_Follower : MonoBehaviour
{
	public Vector3 offset;
	Quaternion _Rotation;

	void Start()
	{
		_Rotation = transform.rotation;
	}

	void LateUpdate()
	{
		if (!transform.parent)
		{
			return;
		}
		transform.position = transform.parent.position + offset;
		transform.rotation = _Rotation;
	}
}
