using System.Collections;
using UnityEngine;

/// <summary>
/// Runs coroutines for code that is not a MonoBehaviour, on a host object made at the first call
/// and kept across scene loads.
/// </summary>
public class Coroutiner : MonoBehaviour
{
	static Coroutiner _Host;

	public static new Coroutine StartCoroutine(IEnumerator routine)
	{
		if (_Host == null)
		{
			GameObject go = new GameObject("Coroutiner");
			DontDestroyOnLoad(go);
			_Host = go.AddComponent<Coroutiner>();
		}
		return ((MonoBehaviour)_Host).StartCoroutine(routine);
	}
}
