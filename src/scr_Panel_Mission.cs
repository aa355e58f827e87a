using System.Collections;
using UnityEngine;

/// <summary>
/// One mission on the missions page: its description, level and progress on a 3D card (the mesh)
/// that pops in and out and flips when the mission is swapped. Progress, completion and failure of
/// the mission are queued on the page as events, which the page plays one at a time; a copy shown
/// in pause has no page and plays none.
/// </summary>
public class scr_Panel_Mission : MonoBehaviour
{
	// Given by the page; an unused slot holds none.
	[System.NonSerialized] public scr_Mission mission;
	public UIPanel panel;
	public GameObject content;
	public Transform mesh;
	public Animator meshBGAnimator;
	public UITweener lobbySlideTween;

	public UILabel levelLabel;
	public UILabel descriptionLabel;
	public UILabel progressLabel;
	public UISprite progressBar;
	public GameObject completedVisual;
	public GameObject failedVisual;
	public GameObject newVisual;

	public float popDuration = 0.25f;
	public float eventDisplayTime = 2f;

	public bool isPlaying { get; private set; }

	private scr_Panel_NextMissions _Page;
	private bool _Shown = true;
	private Coroutine _Pop;
	private Coroutine _Event;

	public void Initialize(scr_Mission newMission, scr_Panel_NextMissions page)
	{
		Unsubscribe();
		mission = newMission;
		_Page = page;
		if (_Page != null)
		{
			mission.OnProgressed += OnMissionEvent;
			mission.OnCompleted += OnMissionCompleted;
			mission.OnFailed += OnMissionEvent;
		}
		InitializeVisual(newMission);
	}

	/// <summary>
	/// Shows a mission without taking it as this panel's mission.
	/// </summary>
	public void InitializeVisual(scr_Mission shown)
	{
		ResetAllVisual();
		descriptionLabel.text = string.Format(shown.GetLocalization(), shown.GetStatGoal());
		int level = shown.GetLevel();
		levelLabel.text = level == 0 ? Localization.Get("Mission_General") : Localization.Get("Mission_Level") + " " + level;
		ShowProgress(shown);
	}

	public void SetForPause()
	{
		_Page = null;
		SetMeshShown(true);
	}

	public void SetIsNew(bool isNew)
	{
		newVisual.SetActive(isNew);
	}

	public void SetCompletedVisuals()
	{
		failedVisual.SetActive(false);
		completedVisual.SetActive(true);
		ShowProgress(mission);
	}

	public void SetFailedVisuals()
	{
		completedVisual.SetActive(false);
		failedVisual.SetActive(true);
	}

	public void ResetAllVisual()
	{
		completedVisual.SetActive(false);
		failedVisual.SetActive(false);
		newVisual.SetActive(false);
	}

	public void PlayComplete()
	{
		SetCompletedVisuals();
		PlayTweens(completedVisual);
		LoF_AudioUtilities.PlaySFX(LoF_AudioManager.Instance.uiSFX.missions.mission_increment);
	}

	public void PlayFail()
	{
		SetFailedVisuals();
		PlayTweens(failedVisual);
	}

	/// <summary>
	/// Refreshes the progress shown while this panel's event plays.
	/// </summary>
	public void ForceEventCountUpdate()
	{
		ShowProgress(mission);
	}

	/// <summary>
	/// Plays the queued event of the mission: a hidden card pops in for it and out after it.
	/// </summary>
	public void PlayEvent(bool withFeedback)
	{
		if (_Event != null)
			StopCoroutine(_Event);
		_Event = StartCoroutine(PlayEventCo(withFeedback));
	}

	/// <summary>
	/// Ends at once the pop out that follows an event.
	/// </summary>
	public void StopFading()
	{
		if (isPlaying)
			return;
		if (_Pop != null)
		{
			StopCoroutine(_Pop);
			_Pop = null;
		}
		SetMeshShown(_Shown);
	}

	/// <summary>
	/// True while the card pops in or out.
	/// </summary>
	public bool ShouldFade()
	{
		return _Pop != null;
	}

	public void PopMesh(bool show, bool immediate = false)
	{
		_Shown = show;
		if (_Pop != null)
		{
			StopCoroutine(_Pop);
			_Pop = null;
		}

		if (immediate || !gameObject.activeInHierarchy)
			SetMeshShown(show);
		else
			_Pop = StartCoroutine(PopCo(show));
	}

	// Animation events of the flip: the old mission is hidden half way, the new one shown at the end.
	public void FlipHide()
	{
		content.SetActive(false);
	}

	public void FlipReset()
	{
		content.SetActive(true);
		panel.SetDirty();
	}

	void OnDestroy()
	{
		Unsubscribe();
	}

	private void Unsubscribe()
	{
		if (mission == null)
			return;

		mission.OnProgressed -= OnMissionEvent;
		mission.OnCompleted -= OnMissionCompleted;
		mission.OnFailed -= OnMissionEvent;
	}

	private void OnMissionEvent()
	{
		_Page.AddEventToQueue(this);
	}

	private void OnMissionCompleted()
	{
		_Page.CompleteMission();
		_Page.AddEventToQueue(this);
	}

	private IEnumerator PlayEventCo(bool withFeedback)
	{
		isPlaying = true;
		bool wasShown = _Shown;
		if (!wasShown)
		{
			PopMesh(true);
			while (_Pop != null)
				yield return null;
		}

		if (mission.completed)
		{
			if (withFeedback)
				PlayComplete();
			else
				SetCompletedVisuals();
		}
		else if (mission.failed)
		{
			if (withFeedback)
				PlayFail();
			else
				SetFailedVisuals();
		}
		else
		{
			ShowProgress(mission);
		}

		yield return LoF.Utils.WaitForSecondsUnscaled(eventDisplayTime);

		_Event = null;
		isPlaying = false;
		if (!wasShown)
			PopMesh(false);
	}

	private IEnumerator PopCo(bool show)
	{
		float start = mesh.localScale.x;
		float end = show ? 1f : 0f;
		for (float t = 0f; t < 1f; )
		{
			yield return null;
			t += Time.unscaledDeltaTime / popDuration;
			mesh.localScale = Vector3.one * Mathf.Lerp(start, end, Mathf.Clamp01(t));
		}
		_Pop = null;
	}

	private void SetMeshShown(bool show)
	{
		mesh.localScale = show ? Vector3.one : Vector3.zero;
	}

	/// <summary>
	/// A mission may hide its progress, or show it as a count next to the bar.
	/// </summary>
	private void ShowProgress(scr_Mission shown)
	{
		progressBar.gameObject.SetActive(!shown.dontDisplayProgress && !shown.dontDisplayProgressBar);
		progressBar.fillAmount = shown.GetProgress();

		progressLabel.gameObject.SetActive(!shown.dontDisplayProgress && shown.displayProgressWithLabel);
		progressLabel.text = shown.GetStatValue() + "/" + shown.GetStatGoal()
			+ (string.IsNullOrEmpty(shown.progressLabel) ? string.Empty : " " + Localization.Get(shown.progressLabel));
	}

	private static void PlayTweens(GameObject target)
	{
		foreach (UITweener tween in target.GetComponentsInChildren<UITweener>())
		{
			tween.ResetToBeginning();
			tween.PlayForward();
		}
	}
}
