/*
 * Fills the pause screen's mission slots with the missions shown on the NextMissions panel,
 * matching them by index, then destroys the empty slots and re-lays out the grid. The whole panel
 * hides itself in demo builds, at player level 13 or above, or when no NextMissions panel exists.
 */
using UnityEngine;
using System.Collections.Generic;

public class scr_Panel_PauseMissions : MonoBehaviour {
	public UIGrid panelsTable;
	public List<scr_Panel_Mission> missionPanels = new List<scr_Panel_Mission>(3);
	private void Start() {
		UIPanel nextMissionPanel = scr_PanelManager.Instance.GetPanel("NextMissions");
		scr_Panel_NextMissions nextMissionScript = nextMissionPanel.GetComponent<scr_Panel_NextMissions>();
		for (int i = 0; i < missionPanels.Count; i++) {
			if (i < nextMissionScript.missionPanels.Count && nextMissionScript.missionPanels[i].mission != null) {
				missionPanels[i].SetForPause();
				missionPanels[i].Initialize(nextMissionScript.missionPanels[i].mission, null);
				if (missionPanels[i].mission.completed) missionPanels[i].SetCompletedVisuals();
				if (missionPanels[i].mission.failed) missionPanels[i].SetFailedVisuals();
			} else {
				// Marks the slot as empty so the cleanup pass below destroys it.
				missionPanels[i].mission = null;
			}
		}
		// Walks backwards so that RemoveAt does not shift entries that are still to be checked.
		for (int i = missionPanels.Count - 1; i >= 0; i--) {
			if (missionPanels[i].mission == null) {
				DestroyImmediate(missionPanels[i].gameObject);
				missionPanels.RemoveAt(i);
			}
		}
		panelsTable.Reposition();
	}
	private void OnEnable() {
		UIPanel curMissionPanel = scr_PanelManager.Instance.GetPanel("NextMissions");
		if (!curMissionPanel || scr_GameManager.Instance.buildType == LoF.buildTypeEnum.Demo || scr_Player.Instance.GetLevel() >= 13) {
			gameObject.SetActive(false);
			return;
		}
	}
}
