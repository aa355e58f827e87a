/*
 * Auto-scrolling credits panel. After two setup frames that reposition the table and reset the
 * scroll view to its starting position, each Update advances the scroll bar at scrollSpeed. Player
 * 0's vertical menu axis adjusts that speed, and the total is clamped to maxSpeed. CloseCredits
 * removes the panel and re-enables the title screen buttons.
 */
using UnityEngine;
using TouchScript.Gestures;

using LoF;

public class scr_PanelCredits : MonoBehaviour {
	
	public UIScrollBar scrollBar;
	public float scrollSpeed;
	public float controllerAcceleration = 0.1f;
	public float maxSpeed = 0.1f;
    public UITablePivot table;
    public UIScrollView scrollView;

	float _CurrentModifier;
	
	int _UpdateCount;

	// Use this for initialization
	void Start () {
        _GamepadPlayer = Rewired.ReInput.players.GetPlayer(0);
        transform.localPosition -= new Vector3(0, 0, 100);
        table.Reposition();
	}

    Rewired.Player _GamepadPlayer;
    Vector3 _StartingPos;


	// Update is called once per frame
	void Update () {
        float input = _GamepadPlayer.GetAxis("VerticalMenu")*-1;

		// Releasing the axis drops any accumulated boost at once.
		if (input == 0)
			_CurrentModifier = 0f;
	
		_CurrentModifier += input*controllerAcceleration*Time.unscaledDeltaTime;

		// The total speed is clamped to plus or minus maxSpeed, and only the offset is stored. For
		// example, scrollSpeed 0.05, maxSpeed 0.1 and a modifier of 0.08 give a total of 0.1 and a
		// stored modifier of 0.05.
		_CurrentModifier = Mathf.Clamp(scrollSpeed + _CurrentModifier, -maxSpeed, maxSpeed) - scrollSpeed;

		float speed = scrollSpeed+_CurrentModifier;


        // Update down 2 times
		if (_UpdateCount>1){
			scrollBar.value = Mathf.Min(1, scrollBar.value + speed*Time.unscaledDeltaTime);
        
        }
        else if (_UpdateCount == 1)
        {
            scrollBar.value = 0;
            scrollView.transform.localPosition = _StartingPos;
            scrollView.ResetPosition();
            scrollBar.value = 0;
            _UpdateCount++;
        }
		else{
			table.repositionNow = true;
            _StartingPos = scrollView.transform.localPosition;
			_UpdateCount++;
		}
	}

	public void CloseCredits(){
		if (!scr_PanelManager.Instance.LockButtons())
			return;
		
		scr_PanelManager.Instance.EnableBlackFilter(false, 2f);
		scr_PanelManager.Instance.DeletePanel("Credits", true);
        scr_PanelManager.Instance.GetOrAddPanel("TitleScreen").GetComponent<scr_Panel_TitleScreen>().EnableButton(true);
	}
}
