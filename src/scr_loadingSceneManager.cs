/*
 * Boot sequence run as one coroutine: an optional intro video, then the loading panel and the font
 * cacher under UIRoot, then a single-mode load of the Start scene, with one-frame waits between
 * steps.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using System.Collections;

public class scr_loadingSceneManager : MonoBehaviour 
{
	public scr_VideoManager videoManager;
	public GameObject UIRoot;
	
	private bool _Started;

	public bool playVideo = true;

	public GameObject fontCacherPrefab;
	public GameObject panelLoadingPrefab;
	
	void Start () 
	{
		StartCoroutine(Load());		
	}
   
    private IEnumerator Load()
    {
		yield return null;

		if (playVideo) {
			videoManager.PlayVideoByindex(false, 0);
			
			// wait for the first video to finish for its maximum possible duration
			
			float t = 0;
			// t gains 0.166 per unscaled second, so the wait ends after about 6 s even if the
			// video is still playing, and time scale has no effect.
			while (videoManager.isPlaying && t < 1) {
				yield return null;
				
				t += Time.unscaledDeltaTime * 0.166f;
			}
		}

		// This runs even when playVideo is off.
		Destroy (videoManager.gameObject);

		yield return null;

		LoadLoading();

		yield return null;
		yield return null;
		yield return null;
		LoadFontCacher();

		yield return null;
				
		SceneManager.LoadScene ("Start", LoadSceneMode.Single);
		
		yield break;
    }

	void LoadFontCacher () {
		GameObject ui = (GameObject)Instantiate(fontCacherPrefab);
		ui.transform.parent = UIRoot.transform;
		ui.transform.position = Vector3.zero;
		ui.transform.localScale = Vector3.one;
	}

	void LoadLoading () {
		GameObject ui = (GameObject)Instantiate(panelLoadingPrefab);
		ui.transform.parent = UIRoot.transform;
		ui.transform.position = Vector3.zero;
		ui.transform.localScale = Vector3.one;
	}
}
