using UnityEngine;

/// <summary>
/// The root of what lives for the whole session: the avatars are kept under it and the managers
/// under managersParent.
/// </summary>
public class scr_main : MonoBehaviour
{
	private static scr_main _instance;
	public static scr_main Instance { get { return _instance; } }

	public GameObject managersParent;

	void Awake()
	{
		if (_instance != null)
		{
			Destroy(gameObject);
			return;
		}
		_instance = this;
		DontDestroyOnLoad(gameObject);

		if (managersParent == null)
			managersParent = gameObject;
	}
}
