using UnityEngine;

/// <summary>
/// A narrative panel of the controls tutorial. It stays until canFadeOut is set, then fades out.
/// </summary>
public class scr_PanelTutorial_Narrative : MonoBehaviour
{
	public float fadeOutDuration = 1f;

	public bool canFadeOut { get; set; }

	UIPanel _Panel;

	void Awake()
	{
		_Panel = GetComponent<UIPanel>();
	}

	void Update()
	{
		if (canFadeOut)
			_Panel.alpha = Mathf.MoveTowards(_Panel.alpha, 0f, Time.deltaTime / fadeOutDuration);
	}
}
