using UnityEngine;

/// <summary>
/// Runs the last-hit room of the cards tutorial, where enemies give a fixed amount of mana when
/// killed by a last hit.
/// </summary>
public class scr_LastHit_Tutorial_Manager : MonoBehaviour
{
	public static scr_LastHit_Tutorial_Manager Instance { get; private set; }

	public int manaGivenByEnemies = 5;

	scr_Panel_LastHit_Tutorial _Panel;

	void Awake()
	{
		Instance = this;
	}

	void Start()
	{
		_Panel = scr_PanelManager.Instance.GetOrAddPanel("LastHit_Tuto").GetComponent<scr_Panel_LastHit_Tutorial>();
	}

	void OnDestroy()
	{
		if (Instance == this)
			Instance = null;
	}

	/// <summary>
	/// An enemy died without a last hit: the panel's failed FX plays again.
	/// </summary>
	public void FireFailedFx()
	{
		_Panel.failedFx.SetActive(false);
		_Panel.failedFx.SetActive(true);
	}

	public void EndLastHitTutorial()
	{
		scr_TutorialManager.Instance.m_IsLastHitTuto = false;
		scr_PanelManager.Instance.DeletePanel("LastHit_Tuto", true);
		Destroy(gameObject);
	}
}
