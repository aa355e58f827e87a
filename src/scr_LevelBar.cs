/*
 * Draws a character's progression as a ring of reward nodes. Nodes are built once under the
 * sockets. SwitchCharacter then sets the overdraw color, reads the player's level and mission
 * count, and fills each node with its reward, mission goal and unlock state. The gamepad stick
 * angle picks the neighbouring node around the ring, wrapping at a last index that depends on
 * whether hard mode is unlocked. RevealNewRewards plays a timed sequence that counts missions up
 * and shows a popup for each newly unlocked node. Reward text is kept in rewardData and pushed to
 * the main panel by message.
 */
using System.Collections;
using System.Collections.Generic;
using LoF;
using Rewired;
using UnityEngine;

public class scr_LevelBar : MonoBehaviour
{
    public bool forResultScreen;
    public bool forOnTable;
    public GameObject lvlCountZone;
    public GameObject CompletedZone;
    public GameObject bloodSplat;
    public UILabel lvlCountLabel;
    public TweenScale missionUpTween;
    public Transform missionUpDummy;
    private GameObject _MissionUpFX;
    public float missionUpStartDelay = 0.5f; //delay before launching the mission up anim
    public float missionUpUnitsDelay = 0.2f; //delay between each unit of the missions gained
    public float missionUpEndDelay = 1f; //delay after the visual counter finished its animation
    public float lvlUpFXDuration = 0.8f; //time for lvl up VFx to go from lvl bar to reward node
    public float lvlUpAfterDelay = 0.5f; //time we pause between every level up animation
    public List<GameObject> coloredOverdraw = new List<GameObject>();
    public List<GameObject> missionUpPrefabs = new List<GameObject>();
    public GameObject nodePrefab;
    /// <summary>
    /// One node is built per socket, and the ring navigation below handles indices 0 to 12.
    /// </summary>
    public List<GameObject> nodeSocketList = new List<GameObject>(13);
    private List<scr_LevelNode> _NodeList;
    /// <summary>
    /// Set through SetCurrentSelectedIndex; UpdateRadialMenu uses it to decide which stick angles
    /// mean forward or back.
    /// </summary>
    private int _currentlySelectedIndex;
    private float _controllerRadialStartedTime;
    private float _controllerRadialLastSelectionTime;
    private int _lastRadialDirection;
    private float _lastAngle;
    /// <summary>
    /// Indexed by character value; entry 4 is used for every node while the bar is locked.
    /// </summary>
    public List<Color> characterColors = new List<Color>(5);
    public List<Color> rewardTitleColors = new List<Color>();
    public RewardData rewardData;
    private GameObject mainPanel;
    private scr_PostGameOver resultPanel;
    private int _PermBuffsDone;
    public bool isRevealingRewards { get; set; }
    public bool revealingDone { get; set; }
    public bool isLocked { get; set; }
    public CharacterEnum currentCharacter = CharacterEnum.All;
    public int currentLvl { get; set; }
    public int currentMissionCount { get; set; }
    public float currentProgression { get; set; }
    public scr_UIKeyNavigationOverride toFocusOnDown { get; set; }

    private void Start()
    {
        if (_NodeList == null)
        {
            InitNodes();
        }
    }

    private void Update()
    {
        UpdateRadialMenu();
    }

    private void UpdateRadialMenu()
    {
        if (_NodeList != null && _NodeList.Count > 0)
        {
            Player player = ReInput.players.GetPlayer(0);
            float hAxis = player.GetAxis("HorizontalMenu");
            float vAxis = player.GetAxis("VerticalMenu");
            Vector2 axis = new Vector2(hAxis, vAxis);
            // Stick magnitude below 0.3 counts as released, which resets the timers and the last
            // direction.
            if (axis.magnitude > 0.3f)
            {
                // The first 0.2 s after the stick leaves the dead zone is ignored, so a brief
                // flick does not move the selection.
                if (_controllerRadialStartedTime != 0f && _controllerRadialStartedTime + 0.2f > Time.time) return;
                if (_controllerRadialStartedTime == 0f) _controllerRadialStartedTime = Time.time;
                // The angle is measured from stick-left and mirrored for downward pushes to cover
                // 0 to 360: left 0, up 90, right 180, down 270.
                Vector2 neutralVector = new Vector2(-1.0f, 0.0f);
                float angle = Vector2.Angle(neutralVector, axis);
                if (vAxis < 0) angle = 360f - angle;
                int direction = 0;
                // Each case maps the angle to +1 or -1 for that node's place on the ring; angles
                // in neither range, and indices past 12, leave direction 0. Example for node 0: up
                // (90) gives +1, down (270) gives -1.
                switch (_currentlySelectedIndex)
                {
                    case 0:
                        if (angle >= 45f && angle <= 225f) direction = 1;
                        else if (angle > 225f && angle <= 315f) direction = -1;
                        break;
                    case 1:
                    case 2:
                        if (angle > 45f && angle < 225f) direction = 1;
                        else if (angle >= 225f || angle <= 45f) direction = -1;
                        break;
                    case 3:
                    case 4:
                        if (angle > 90f && angle <= 270f) direction = 1;
                        else if (angle >= 315f || angle < 90f) direction = -1;
                        break;
                    case 5:
                    case 6:
                        if (angle >= 135f && angle < 315f) direction = 1;
                        else if (angle > 315f || angle < 135f) direction = -1;
                        break;
                    case 7:
                        if (angle > 180f && angle < 360f) direction = 1;
                        else if (angle == 360f || angle <= 135f) direction = -1;
                        break;
                    case 8:
                    case 9:
                        if (angle >= 225f && angle <= 360f) direction = 1;
                        else if (angle > 0f && angle <= 180f) direction = -1;
                        break;
                    case 10:
                    case 11:
                        if (angle > 270f || angle < 90f) direction = 1;
                        else if (angle >= 90f && angle <= 225f) direction = -1;
                        break;
                    case 12:
                        if (angle > 315f || angle < 135f) direction = 1;
                        else if (angle >= 135f && angle < 270f) direction = -1;
                        break;
                }
                // Within 10 degrees of last frame's angle, a direction that differs from the last
                // applied one is dropped, so a stick resting on a boundary does not bounce the
                // selection back.
                if (_lastRadialDirection != 0 && Mathf.Abs(_lastAngle - angle) < 10f && direction != _lastRadialDirection)
                {
                    direction = 0;
                }
                if (direction != 0)
                {
                    bool hardUnlocked = scr_GameManager.Instance.IsHardUnlocked(this.currentCharacter);
                    int nextIndex = _currentlySelectedIndex + direction;
                    // Wraps around the ring: below 0 goes to the last node (12 with hard unlocked,
                    // else 9), past it goes to 0. Example: at node 9 without hard mode, +1 gives
                    // 0.
                    if (nextIndex < 0) nextIndex = hardUnlocked ? 12 : 9;
                    if (nextIndex > (hardUnlocked ? 12 : 9)) nextIndex = 0;
                    // While the stick is held, selection repeats at most every 0.2 s; the applied
                    // direction is recorded only when a move happens.
                    if (_controllerRadialLastSelectionTime + 0.2f < Time.time)
                    {
                        _controllerRadialLastSelectionTime = Time.time;
                        _NodeList[nextIndex].OnClick();
                        _lastRadialDirection = direction;
                    }
                }
                _lastAngle = angle;
            }
            else
            {
                _controllerRadialStartedTime = 0f;
                _controllerRadialLastSelectionTime = 0f;
                _lastRadialDirection = 0;
            }
        }
    }

    public void SetParent(GameObject panel, scr_UIKeyNavigationOverride focusOnDown)
    {
        this.mainPanel = panel;
        this.toFocusOnDown = focusOnDown;
    }

    public void SetForResultScreen(scr_PostGameOver panel)
    {
        this.resultPanel = panel;
        forResultScreen = true;
    }

    public void SwitchCharacter(CharacterEnum newCharacter, bool locked, bool forceRefresh = false)
    {
        // The same character and lock state return early unless forceRefresh is set, so repeated
        // calls do not rebuild every node.
        if (currentCharacter == newCharacter && isLocked == locked && !forceRefresh) return;

        currentCharacter = newCharacter;
        isLocked = locked;
        // Nodes may be needed before Start has run, so they are built lazily here as well.
        if (_NodeList == null) InitNodes();
        for (int i = 0; i < coloredOverdraw.Count; ++i)
            if (coloredOverdraw[i].activeSelf)
            {
                coloredOverdraw[i].SetActive(false);
            }
        if (isLocked)
        {
            // The overdraw list is indexed by character value. When locked, every entry stays off.
            // When unlocked, the character's entry is turned on and its particle start size is set
            // to 1.0 on the result screen or 1.2 elsewhere.
            coloredOverdraw[(int) currentCharacter].SetActive(false);
        }
        else
        {
            coloredOverdraw[(int) currentCharacter].SetActive(true);
            coloredOverdraw[(int) currentCharacter].GetComponentInChildren<ParticleSystem>().startSize = forResultScreen ? 1.0f : 1.2f;
        }
        InitProgression();

        SetRewards();
        // Details are hidden when locked, on the result screen, or once the level has passed every
        // node.
        if (isLocked || forResultScreen || (currentLvl >= _NodeList.Count))
            SetNoDetails();
    }

    public void HideOverdraw()
    {
        for (int i = 0; i < coloredOverdraw.Count; ++i)
            if (coloredOverdraw[i].activeSelf)
            {
                coloredOverdraw[i].SetActive(false);
            }
    }

    private void InitNodes()
    {
        // A non-null list marks the nodes as built; each one is added as an NGUI child of its
        // socket.
        _NodeList = new List<scr_LevelNode>(13);
        for (int i = 0; i < nodeSocketList.Count; ++i)
        {
            _NodeList.Add(NGUITools.AddChild(nodeSocketList[i], nodePrefab).GetComponent<scr_LevelNode>());
        }
    }

    private void InitProgression(bool skipCountRefresh = false)
    {
        currentLvl = scr_Player.Instance.GetLevel(currentCharacter, false);
        // Example: level 4 gives a progression of 0.25.
        currentProgression = currentLvl / 16f;

        // The reveal sequence skips the count refresh so it can animate the counter instead of
        // jumping to the final value.
        if (skipCountRefresh) return;

        RefreshMissionCount();
    }

    public void RefreshMissionCount()
    {
        // On the table the real overall count is used, otherwise the character's count; the label
        // caps at 30.
        currentMissionCount = forOnTable ? scr_Player.Instance.GetRealMissionsCount() : scr_Player.Instance.GetMissionsCount(currentCharacter, false);
        lvlCountLabel.text = Mathf.Min(currentMissionCount, 30).ToString();
    }

    public IEnumerator RefreshMissionCountSlowly(int targetCount)
    {
        // Counts up from the shown value to the target, capped at 30, one unit per
        // missionUpUnitsDelay with a tween and a sound each. Example: from 5 to 8 shows 6, 7 and 8
        // over about 0.6 s at a 0.2 s delay. A lower target only lowers currentMissionCount and
        // leaves the label unchanged.
        int shownMissionCount = currentMissionCount;
        currentMissionCount = Mathf.Min(targetCount, 30);
        float timer = 0;
        while (shownMissionCount < currentMissionCount)
        {
            ++shownMissionCount;
            lvlCountLabel.text = shownMissionCount.ToString();
            missionUpTween.ResetToBeginning();
            missionUpTween.PlayForward();
            LoF_AudioUtilities.PlaySFX(LoF_AudioManager.Instance.uiSFX.missions.mission_increment);
            while (timer < missionUpUnitsDelay)
            {
                yield return null;
                timer += Time.unscaledDeltaTime;
            }
            timer = 0;
        }
    }

    private void SetRewards()
    {
        var rewardList = scr_Player.Instance.rewardsManager.rewards[(int) currentCharacter];
        // A shared counter, reset here and passed by ref through each SetReward call in node
        // order.
        _PermBuffsDone = 0;
        for (int i = 0; i < _NodeList.Count; ++i)
        {
            // A missing reward is logged, and the node is given none.
            if (rewardList.Count <= i || rewardList[i] == null)
                Debug.Log("No Reward set for that level! lvl:" + i + ", character:" + currentCharacter);
            // Each node gets the locked color or the character color, its mission goal and its
            // index. It is flagged for hard when its index is at or beyond levelNeedingHard.
            // Example: with currentLvl 3, nodes 0 to 2 are active and node 3 is the current goal;
            // hard nodes stay hidden until hard mode is unlocked.
            _NodeList[i].Init(this, isLocked ? characterColors[4] : characterColors[(int) currentCharacter], scr_Player.Instance.totalMissionsForLevel[i], (i >= scr_Player.Instance.levelNeedingHard), i);
            _NodeList[i].SetActive((i < currentLvl));
            _NodeList[i].SetReward(rewardList.Count > i ? rewardList[i] : null, currentCharacter, ref _PermBuffsDone);
            _NodeList[i].SetIsCurrentGoal(currentLvl == i);
            if (_NodeList[i].isForHard) _NodeList[i].gameObject.SetActive(scr_GameManager.Instance.IsHardUnlocked(currentCharacter));
        }
        bloodSplat.SetActive(scr_GameManager.Instance.IsHardUnlocked(currentCharacter));
        // When every node is reached, the last node is selected through its own OnClick.
        if (currentLvl >= _NodeList.Count)
        {
            _NodeList[_NodeList.Count - 1].OnClick();
        }
    }

    public void SetRewardDetails(string name, string description, bool isUnlocked, bool isNext, string spriteName, int rewardGoal)
    {
        rewardData.showInfo = true;

        // Priority goes to next, then unlocked, then locked.
        if (isNext) rewardData.rewardTitle = Localization.Get("CharSelectionNextRewardTitle");
        else if (isUnlocked) rewardData.rewardTitle = Localization.Get("CharSelectionUnlockedRewardTitle");
        else rewardData.rewardTitle = Localization.Get("CharSelectionLockedRewardTitle");
        rewardData.rewardName = name;
        rewardData.rewardDescription = description;
        // Example: a goal of 12 with 9 missions done leaves 3 and uses the plural text; 1 uses the
        // singular text; 0 or less gives an empty condition.
        int condition = rewardGoal - scr_Player.Instance.GetMissionsCount(currentCharacter);
        rewardData.rewardCondition = (condition > 0) ?
                                     string.Format(Localization.Get(condition > 1 ? "CharSelectionRewardConditionPlural" : "CharSelectionRewardConditionSingular"), condition) :
                                     string.Empty;
        // The panel is told by a name-based SendMessage to refresh; GetRewardDetails returns these
        // same fields along with showInfo.
        if (mainPanel != null)
            mainPanel.SendMessage("SetTextData");

    }

    public bool GetRewardDetails(ref string name, ref string description, ref string title, ref string condition)
    {
        name = rewardData.rewardName;
        description = rewardData.rewardDescription;
        title = rewardData.rewardTitle;
        condition = rewardData.rewardCondition;
        return rewardData.showInfo;
    }

    public void SetNoDetails()
    {
        rewardData.showInfo = false;
        // The index is clamped, so a level past the last node deselects the last node.
        _NodeList[Mathf.Min(currentLvl, _NodeList.Count - 1)].SetIsSelected(false);
        if (mainPanel != null && mainPanel.activeInHierarchy)
            mainPanel.SendMessage("SetTextData");
    }

    public void RevealNewRewards(scr_LevelPopup popup)
    {
        StartCoroutine(RevealNewRewardsCo(popup));
    }

    private IEnumerator RevealNewRewardsCo(scr_LevelPopup popup)
    {
        // isRevealingRewards stays true for the whole sequence and revealingDone is set at the
        // end. Every wait uses unscaled time, so pausing does not stall it.
        isRevealingRewards = true;
        float timer = 0;
        while (timer < missionUpStartDelay)
        {
            yield return null;
            timer += Time.unscaledDeltaTime;
        }
        // Only the level is reloaded; the mission label keeps its old value so it can be counted
        // up below.
        InitProgression(true);
        timer = 0;
        while (timer < missionUpEndDelay)
        {
            yield return null;
            timer += Time.unscaledDeltaTime;
        }

        Transform sourceNode = null;
        string nodeName = string.Empty, nodeTitle = string.Empty;
        UIAtlas nodeAtlas = null;
        string spriteName = string.Empty;
        int missionNeeded = -1;
        // For each reached node in order, missions count up to that node's goal when it reveals
        // spoilers. If it reveals an unlock, the sequence waits lvlUpFXDuration, then fills and
        // shows the popup for totalPopupTime, hides it and pauses for lvlUpAfterDelay.
        for (int i = 0; i < Mathf.Min(currentLvl, _NodeList.Count); ++i)
        {
            _NodeList[i].SetIsCurrentGoal(false);
            if (_NodeList[i].GetRevealUnlockSpoilers())
            {
                missionNeeded = scr_Player.Instance.totalMissionsForLevel[i];
                yield return StartCoroutine(RefreshMissionCountSlowly(missionNeeded));
            }
            if (_NodeList[i].RevealUnlock())
            {
                // Node is Revealing
                timer = 0;
                while (timer < lvlUpFXDuration)
                {
                    yield return null;
                    timer += Time.unscaledDeltaTime;
                }
                _NodeList[i].GetPopUpData(ref sourceNode, ref nodeName, ref nodeTitle, ref nodeAtlas, ref spriteName);
                LoF_AudioUtilities.PlaySFX(LoF_AudioManager.Instance.uiSFX.missions.popup_reward);
                popup.SetRewardDetails(sourceNode, nodeName, nodeTitle, nodeAtlas, spriteName);
                popup.RevealNewRewards();
                timer = 0;
                while (timer < (popup.totalPopupTime / 2f))
                {
                    yield return null;
                    timer += Time.unscaledDeltaTime;
                }
                // Only the last reached node pops the result panel's reward label, halfway through
                // its popup. Example: with currentLvl 3 that is node 2.
                if (i == Mathf.Min(currentLvl, _NodeList.Count) - 1)
                    resultPanel.PopRewardLabel();
                while (timer < popup.totalPopupTime)
                {
                    yield return null;
                    timer += Time.unscaledDeltaTime;
                }
                popup.HideLastReward();
                timer = 0;
                while (timer < (lvlUpAfterDelay))
                {
                    yield return null;
                    timer += Time.unscaledDeltaTime;
                }
            }
        }

        // The counter then climbs to the real total, still capped at 30, and the next unreached
        // node, or the last one, becomes the current goal.
        int missionTotal = scr_Player.Instance.GetRealMissionsCount();
        yield return StartCoroutine(RefreshMissionCountSlowly(missionTotal));
        _NodeList[Mathf.Min(currentLvl, _NodeList.Count - 1)].SetIsCurrentGoal(true);

        if (forResultScreen) SetNoDetails();
        isRevealingRewards = false;
        revealingDone = true;
    }

    public void HideCurrentSelection()
    {
        for (int i = 0; i < _NodeList.Count; ++i)
            _NodeList[i].SetIsSelected(false);
    }

    public void SetCurrentSelectedIndex(int nodeID)
    {
        _currentlySelectedIndex = nodeID;
    }

    [System.Serializable]
    public class Atlases
    {
        public UIAtlas atlasForPermBuff;
        public UIAtlas atlasForCharacter;
        public UIAtlas atlasForSkill;
        public UIAtlas atlasForColors;
    }

    /// <summary>
    /// Holds the reward text read back through GetRewardDetails; a showInfo of false means no
    /// details are shown.
    /// </summary>
    [System.Serializable]
    public class RewardData
    {
        public bool showInfo;
        public string rewardTitle;
        public string rewardName;
        public string rewardDescription;
        public string rewardCondition;
        public Color rewardNameColor;
        public Color rewardNameColorLocked;
    }
}
