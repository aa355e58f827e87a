/*
 * Base for room challenges. Init runs once: it stores the room, opens the popup HUD and counts the
 * start. Update then calls InternalUpdate each frame, which tests success before failure; setting
 * success ends the run and shows the result. EndRoom forces an end judged by CheckForSucess alone.
 * Both base checks return ended, so a subclass that overrides neither never ends on its own.
 */
using UnityEngine;
public abstract class scr_Challenge
{
    protected scr_Room _Room;
    protected bool started = false;
    private bool _Success;
    public bool ended;
    protected scr_SecretRoom_PopUp _Panel;
    private float _StartTime;

    public bool success
    {
        get { return _Success; }
        // Any assignment also ends the challenge.
        private set
        {
            ended = true;
            _Success = value;
        }
    }
    public abstract string GetName();

    public void Init(scr_Room room)
    {
        if(started)
            return;
        _Room = room;
        started = true;
        InternalInit();
        _StartTime = Time.time;
    }
    public void Update()
    {
        if(!started)
            return;
        if(ended)
            return;
        InternalUpdate();
    }
    public void EndRoom()
    {
        if(ended)
            return;
        // Set before the check, so an unoverridden CheckForSucess returns true and EndRoom counts
        // the challenge as won.
        ended = true;
        success = CheckForSucess();
        InternalEnd();
    }
    protected virtual void InternalInit()
    {
        _Panel = scr_PanelManager.Instance.GetOrAddPanel("SecretRoom").GetComponent<scr_SecretRoom_PopUp>();
        _Panel.SetupHUD(true);

        scr_StatsManager.Instance.AddStat("ChallengeRoomStarted_" + GetName(), 1);
        scr_StatsManager.Instance.AddStat("ChallengeRoomStarted_Any", 1);
    }

    protected virtual void InternalUpdate()
    {
        if(ended)
            return;
        if(CheckForSucess())
            success = true;
        else if(CheckForFailure())
            success = false;
        if(ended)
            InternalEnd();
    }

    protected virtual void InternalEnd()
    {
        if(success)
        {
            _Panel.ShowSucceed();
            ManageSucessStats();
        }
        else
            _Panel.ShowFail();
    }

    protected virtual bool CheckForSucess()
    {
        return ended;
    }
    protected virtual bool CheckForFailure()
    {
        return ended;
    }

    void ManageSucessStats()
    {
        scr_StatsManager.Instance.AddStat("ChallengeRoomCompleted_" + GetName(), 1);
        scr_StatsManager.Instance.AddStat("ChallengeRoomCompleted_Any", 1);

        // Whole seconds since Init, rounded: 41.6 s is stored as 42.
        int time = Mathf.RoundToInt(Time.time - _StartTime);
        scr_StatsManager.Instance.SetStat("ChallengeCompletionTime_" + GetName(), time, StatOverride.KeepNew);
    }
}
