/*
 * Manages one category of off-screen indicators. Callers register target objects with Add and
 * Remove, and while the category is shown, Update periodically pairs pooled indicators from
 * scr_OffScreen_Indicator_Manager with the targets. Refreshing is throttled by a frame countdown
 * that is reset to the manager's refreshListFrameRate, and any change to the list zeroes the
 * countdown so the next Update rebuilds. Hide returns every active indicator to the pool, while
 * StartCombat and Reset switch visibility according to the combat and tutorial flags.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using LoF;

[Serializable]
public class scr_OffScreen_Indicator_SubManager 
{
    public IndicatorsTypeEnum type;
    public int maxDisplay;
    public bool showDuringCombat;
    public bool showDuringTutorial;

    int _FrameCounter;
    List<GameObject> _ToFollow = new List<GameObject>();
    List<scr_OffScreen_Indicator> _ActiveIndicators = new List<scr_OffScreen_Indicator>();

    bool _Shown;

    public scr_OffScreen_Indicator_SubManager()
    {
    }

    scr_OffScreen_Indicator_Manager Manager
    {
        get { return scr_OffScreen_Indicator_Manager.Instance; }
    }

    public void Update()
    {
        if (!_Shown)
            return;

        // Counting down means only one in every refreshListFrameRate calls rebuilds. Zeroing the
        // counter from other methods forces the next call to rebuild.
        _FrameCounter--;
        if (_FrameCounter > 0)
            return;

        _FrameCounter = Manager.refreshListFrameRate;

        //Remove nulls from to follow
        for (int i = _ToFollow.Count-1; i >= 0; i--)
        {
            // Destroyed objects evaluate false under Unity's overloaded bool, so dead targets are
            // dropped. Iterating backwards keeps the indices valid during RemoveAt.
            if (!_ToFollow[i])
                _ToFollow.RemoveAt(i);   
        }

        //Display only closest
        int allowed = maxDisplay > 0 ? Math.Min(maxDisplay, _ToFollow.Count) : _ToFollow.Count;

        // Sorting by squared distance to the current avatar happens only when the list is capped,
        // so the first allowed entries are the closest targets.
        if (_ToFollow.Count > allowed)
        {
            Vector3 avatarPos = scr_GOList.Instance.GetCurrentAvatar().transform.position;
            _ToFollow.Sort((a, b) =>
            {
                float dist1 = Vector3.SqrMagnitude(a.transform.position - avatarPos);
                float dist2 = Vector3.SqrMagnitude(b.transform.position - avatarPos);

                return dist1 < dist2 ? -1 : 1;
            });
        }

        // Surplus indicators are released from the front, and missing ones are taken from the pool
        // and initialised with this type. The active count then equals allowed, which keeps the
        // index-based SetTarget loop within both lists.
        while (_ActiveIndicators.Count > allowed)
        {
            Manager.FreeIndicator(_ActiveIndicators[0]);
            _ActiveIndicators.RemoveAt(0);
        }

        while (_ActiveIndicators.Count < allowed)
        {
            _ActiveIndicators.Add(Manager.GetFreeIndicator());
            _ActiveIndicators[_ActiveIndicators.Count - 1].Init(type);
        }

        for (int i = 0; i < _ActiveIndicators.Count; i++)
            _ActiveIndicators[i].SetTarget(_ToFollow[i]);
    }

    public void Hide()
    {
        if (!_Shown)
            return;
        _Shown = false;

        while (_ActiveIndicators.Count > 0)
        {
            scr_OffScreen_Indicator indicator = _ActiveIndicators[0];
            
            Manager.FreeIndicator(indicator);
            _ActiveIndicators.RemoveAt(0);
        }
    }

    public void Show()
    {
        // During the controls tutorial, a type not flagged for tutorials stays hidden.
        if (scr_GameManager.Instance.inTutorial == InTutorialEnum.ControlsTutorial && !showDuringTutorial)
            return;

        if (_Shown)
            return;
        _Shown = true;

        // With no targets the countdown is left untouched. Otherwise zeroing it makes the next
        // Update refresh at once.
        if (_ToFollow.Count == 0)
            return;

        _FrameCounter = 0;
    }

    public void StartCombat()
    {
        if (showDuringCombat)
            Show();
        else
            Hide();
    }

    public void Reset()
    {
        Hide();
        _ToFollow.Clear();
        _FrameCounter = 0;
    }

    /// <summary>
    /// The list accepts the same object more than once, and adding forces a rebuild on the next
    /// Update.
    /// </summary>
    public void Add(GameObject toFollow)
    {
        _ToFollow.Add(toFollow);
        _FrameCounter = 0;
    }

    public void Remove(GameObject gameObject)
    {
        if (_ToFollow.Remove(gameObject))
            _FrameCounter = 0;
    }

    /// <summary>
    /// Linear search over the active indicators. It returns null when no indicator currently
    /// targets the object, which includes every call made while hidden.
    /// </summary>
    public scr_OffScreen_Indicator GetIndicatorForObject(GameObject target)
    {
        for (int i = 0; i < _ActiveIndicators.Count; i++)
        {
            if (_ActiveIndicators[i].toFollow == target)
                return _ActiveIndicators[i];
        }

        return null;
    }
}
