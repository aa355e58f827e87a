/*
 * Startup gate for the Android expansion file. After half a real second it looks for the main OBB:
 * a missing expansion path shows the error, a missing OBB shows the download prompt, and otherwise
 * LOADSCENE loads. Off Android the scene loads at once. StartDownload fetches the OBB and polls
 * for it.
 */
using UnityEngine;
using System.Collections;

public class scr_minimalistLoader : MonoBehaviour {
	private const string SCENETOLOAD = "LOADSCENE";

	private string expPath;
	private bool downloadStarted;
	
	public GameObject downloaderPrompt;
	public GameObject background;
	public GameObject error;
	
	private void log(string t) {
		Debug.Log ("LOADER : " + t);
	}
	
	private void Awake() {
		downloaderPrompt.SetActive(false);
		background.SetActive(false);
		error.SetActive(false);
	}
	
	void Start () {
		StartCoroutine(StartLoaderIn(0.5f));
	}

	IEnumerator StartLoaderIn (float delay) {
		yield return new WaitForSecondsRealtime(delay);

		StartLoader ();
	}
	
	void StartLoader() {
		// check if running on Android
		if (GooglePlayDownloader.RunningOnAndroid()) 
        { 
            expPath = GooglePlayDownloader.GetExpansionFilePath(); 
            if (expPath == null) 
            {
				background.SetActive(true);
				error.SetActive(true);
            }
            else 
            {
                string mainPath = GooglePlayDownloader.GetMainOBBPath(expPath);
                if (mainPath == null) 
                {
                    ShowDownloadPrompt();
                }
                else 
                { 
                    NextScene();
                }
            }
        } 
        else 
        {
            log("Use GooglePlayDownloader only on Android device!");
            NextScene();
        }
    }
	
	public void ShowDownloadPrompt() {
		background.SetActive(true);
		downloaderPrompt.SetActive(true);
	}
	
	public void StartDownload() {
		downloaderPrompt.SetActive(false);
		RealStartDownload();
		// The error panel appears right after the fetch starts and stays visible while the poll
		// runs.
		ShowErrorPrompt();
	}
	
	void RealStartDownload() {
        GooglePlayDownloader.FetchOBB(); 
		StartCoroutine(loadLevel());
	}
	
	void ShowErrorPrompt() {
		error.SetActive(true);
	}
	
	public void ExitGame() {
		Application.Quit();
	}
	
	protected IEnumerator loadLevel() {
		string mainPath;	
		// Polls every 0.25 s of scaled time until the downloader reports a main OBB path.
		do { 
			yield return new WaitForSeconds(0.25f);
			
			mainPath = GooglePlayDownloader.GetMainOBBPath(expPath);
			
			log ("waiting mainPath " + mainPath);
		} while (mainPath == null);
		
		NextScene();

		// The code below runs only if this object is still alive two seconds after the load call.
		yield return new WaitForSeconds(2f);

		log("Loading next scene FAILED, trying to load the OBB as WWW first and try again");
		// downloadStarted limits the WWW attempt to one; version 0 is passed to
		// LoadFromCacheOrDownload for the file URI before the scene load is retried.
		if (!downloadStarted) {
			downloadStarted = true;
			string uri = "file://" + mainPath;
			log ("downloading " + uri);
			WWW www = WWW.LoadFromCacheOrDownload(uri, 0);
			yield return www;
			log ("www complete");
			if (www.error != null) {
				log ("wwww error " + www.error);
			}
			NextScene();
		}
	}
	
	public void NextScene() {
		log("loading level : LOADSCENE");

		Application.LoadLevel(SCENETOLOAD);
	}
}
