/*
 * Runs a frame-rate benchmark on a numbered testing-room scene. StartTest launches a coroutine
 * that loads the scene behind a black screen and measures it twice through TestCo, first with
 * shadows off and then with them on. It then loads an empty scene and shows both averages on the
 * end panel. The end panel text reads the two rates from fields that only the two measurement
 * passes write.
 */
using UnityEngine;

public class scr_Panel_RoomTester : MonoBehaviour {
	public GameObject frameCounterPanel;
	public UILabel frameCounter;
	public float time;
	public float frameRateNoShadow;
	public float frameRateShadow;
	public GameObject testEndPanel;
	public UILabel testTitle;
	public UILabel testEndNoShadow;
	public UILabel testEndShadow;

	System.Collections.IEnumerator StartTestCo(int level) {
		testEndPanel.SetActive(false);
		frameCounterPanel.SetActive(false);
		yield return scr_PanelManager.Instance.EnableSuperBlackScreen(true, false);
		scr_PanelManager.Instance.DeletePanel("TesterTitleScreen", true);
		scr_GOList.Instance.cameraScript.gameObject.SetActive(false);
		UnityEngine.SceneManagement.SceneManager.LoadScene("TestingRoomLevel" + level);
		scr_GameManager.levelIndex = level;
		// Three frames pass so the loaded scene is in place before the screen fades back in.
		yield return null;
		yield return null;
		yield return null;
		yield return scr_PanelManager.Instance.EnableSuperBlackScreen(false, false);
		frameCounterPanel.SetActive(true);
		yield return StartCoroutine(TestCo(false));
		frameCounterPanel.SetActive(false);
		yield return scr_PanelManager.Instance.EnableSuperBlackScreen(true, false);
		UnityEngine.SceneManagement.SceneManager.LoadScene("Empty");
		UnityEngine.SceneManagement.SceneManager.LoadScene("TestingRoomLevel" + level);
		yield return null;
		yield return null;
		yield return null;
		yield return scr_PanelManager.Instance.EnableSuperBlackScreen(false, false);
		frameCounterPanel.SetActive(true);
		yield return StartCoroutine(TestCo(true));
		frameCounterPanel.SetActive(false);
		yield return scr_PanelManager.Instance.EnableSuperBlackScreen(true, false);
		scr_GOList.Instance.cameraScript.gameObject.SetActive(true);
		UnityEngine.SceneManagement.SceneManager.LoadScene("Empty");
		testEndPanel.SetActive(true);
		testTitle.text = "Test Level " + scr_GameManager.levelIndex;
		testEndNoShadow.text = frameRateNoShadow.ToString("n1");
		testEndShadow.text = frameRateShadow.ToString("n1");
		yield return scr_PanelManager.Instance.EnableSuperBlackScreen(false, false);
	}
	public void StartTest(int level) {
		StartCoroutine(StartTestCo(level));
	}
	System.Collections.IEnumerator TestCo(bool shadow) {
		scr_PerformanceManager.instance.SetShadow(shadow);
		// One frame passes after the shadow switch before counting starts.
		yield return null;
		float t = 0;
		float step = 0.125f;
		int frameCount = 0;
		// t grows by one eighth of each frame's unscaled delta, so the loop lasts about 8 real
		// seconds. With time set to 8, t*time is the elapsed seconds, so 480 frames at t=1 give
		// 480/8 = 60.
		while (t < 1) {
			yield return null;
			t += Time.unscaledDeltaTime * step;
			frameCount++;
			frameCounter.text = (frameCount / (t * time)).ToString("n1");
		}
		if (!shadow) frameRateNoShadow = frameCount / (t * time);
		else frameRateShadow = frameCount / (t * time);
	}
	public void ReturnToMenu() {
		scr_PanelManager.Instance.DeletePanel("RoomTester", true);
		scr_PanelManager.Instance.AddPanel("TesterTitleScreen", true);
	}
}
