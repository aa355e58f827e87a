/*
 * Drives a help button on the card panel. The panel destroys itself when every character is
 * unlocked or any tutorial is running. Otherwise it waits until the card table's array is built,
 * then another delaiBeforePopHelp seconds, before showing the button. From then on, LateUpdate
 * fades the button out while the level's extra card deck is shown and back in when the deck
 * closes, using Show and Hide on the fadeIn tween. DisableHelpButton halts these updates until the
 * next OnEnable and hides the button.
 */
using UnityEngine;
using LoF;


public class scr_PanelCard : MonoBehaviour {
	
	public UIButton helpMeButton;
	public GameObject spawnFX;
	
	public TweenPosition helpBoxTweenPos;
	public TweenScale helpBoxTweenScale;
	public TweenAlpha helpBoxTweenAlpha;
	
	public TweenAlpha fadeIn; 
	
	
	bool _FirstPop=true;
	
	private bool _Started = false;
	
	public float delaiBeforePopHelp = 0f;
	private float _DelaiBeforePopHelpTimer;
	
	private bool _StartingPlaceReached = false;
	
	/// <summary>
	/// Static, so it is shared by every instance and stays set after this one is destroyed.
	/// </summary>
	static bool _AlreadySpawned = false;
	bool m_CanUpdate;
	bool m_ButtonDestroyed = false;

    void OnEnable()
    {
        m_CanUpdate = true;
        // Destroyed before any update when all characters are unlocked or any kind of tutorial is
        // active.
        if (scr_GameManager.Instance.IsCharacterUnlocked(CharacterEnum.All) ||
            scr_GameManager.Instance.inTutorial != InTutorialEnum.NotInTutorial)
        {
            Destroy(gameObject);
        }
    }
	
	// Use this for initialization
	void Start () {
        if (helpMeButton.gameObject.activeInHierarchy)
            helpMeButton.gameObject.SetActive(false);
		
		// Plays the help box tweens in reverse, back toward their starting state.
		helpBoxTweenPos.Play(false);
		helpBoxTweenScale.Play(false);
		helpBoxTweenAlpha.Play(false);
		
		if (!_AlreadySpawned)
		{
			_AlreadySpawned = true;
		}
			
	}

    bool _isHidden = false;

	// Update is called once per frame
    void LateUpdate()
    {
        if (m_ButtonDestroyed)
            return;

        if (!m_CanUpdate)
            return;

        // Polls the tutorial table during the cards tutorial and the regular Tower table
        // otherwise, keeping the button hidden until arrayBuilt is true.
        if (!_Started)
        {
            if (scr_GameManager.Instance.inTutorial != InTutorialEnum.CardsTutorial)
                _Started = scr_PanelManager.Instance.Get3DKit("Tower").GetComponent<scr_CardTable>().arrayBuilt;
            else
                _Started = scr_PanelManager.Instance.Get3DKit("TowerTutorial").GetComponent<scr_CardTableForTuto>().arrayBuilt;

            helpMeButton.gameObject.SetActive(false);
            return;
        }
        scr_CardDeck h;

        // Only a scr_Level game state has a card table, so in any other state the frame is
        // skipped.
        if (scr_GameManager.Instance.currentGameState is scr_Level)
            h = ((scr_Level)scr_GameManager.Instance.currentGameState).cardTable.extraCardDeck;
        else
            return;



        // The timer uses scaled time, so it does not advance while Time.timeScale is zero.
        if (_DelaiBeforePopHelpTimer < delaiBeforePopHelp)
        {
            _DelaiBeforePopHelpTimer += Time.deltaTime;
            helpMeButton.gameObject.SetActive(false);

            return;
        }

        bool show = true;

        if (helpMeButton.gameObject.activeInHierarchy != show)
        {
            helpMeButton.gameObject.SetActive(show);

            // On its first appearance, fadeIn is rewound and fades in with no delay.
            if (_FirstPop)
            {
                _FirstPop = false;
                fadeIn.ResetToBeginning();
                Show(0f);
            }
        }

        // _isHidden keeps the tween from restarting every frame. After the deck closes, the button
        // fades back in with a delay of 1.
        if (h.IsShown() && !_isHidden)
        {
            Hide(0);
        }
        else if (!h.IsShown() && _isHidden)
        {
            Show(1);
        }
	}

	public void Hide(float delay){
		// Playing, rewinding and playing again restarts the fade from its beginning rather than
		// continuing from a midpoint. Disabling the button stops it from being clicked while
		// hidden.
		fadeIn.delay = delay;
		fadeIn.PlayReverse();
		fadeIn.ResetToBeginning();
		fadeIn.PlayReverse();
		
		_isHidden = true;
		helpMeButton.isEnabled = false;
	}
	
	public void Show(float delay){
		fadeIn.delay = delay;
		fadeIn.PlayForward();
		fadeIn.ResetToBeginning();
		fadeIn.PlayForward();

		_isHidden = false;
		helpMeButton.isEnabled = true;
	}
	
	public void DisableHelpButton()
	{
		if (m_ButtonDestroyed)
			return;
		
		m_CanUpdate = false;
		helpMeButton.gameObject.SetActive(false);
		
	}
}
