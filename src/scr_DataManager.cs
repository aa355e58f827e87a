using UnityEngine;

/// <summary>
/// The tuning that depends on the difficulty, set up again each time the difficulty changes.
/// </summary>
public class scr_DataManager : MonoBehaviour
{
	private static scr_DataManager _instance;
	public static scr_DataManager Instance { get { return _instance; } }

	/// <summary>
	/// What enemies drop, by difficulty (noob, normal, hardcore).
	/// </summary>
	public float[] lootRatioByDifficulty = { 1.5f, 1f, 0.75f };

	public float lootRatio { get; private set; }

	void Awake()
	{
		if (_instance != null)
		{
			Destroy(gameObject);
			return;
		}
		_instance = this;
		DontDestroyOnLoad(gameObject);
		lootRatio = 1f;
	}

	public void PopulateTable()
	{
		lootRatio = lootRatioByDifficulty[(int)scr_GameManager.Instance.currentDifficulty];
		Debug.Log("DataManager: tables set for " + scr_GameManager.Instance.currentDifficulty + ", loot ratio " + lootRatio);
	}
}
