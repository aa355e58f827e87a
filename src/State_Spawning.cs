/*
 * Grows the enemy from startingScale back to its original scale over spawningTime seconds, then
 * marks it spawned. Start stores the original scale and shrinks the enemy if the state can run.
 * UpdateBehavior lerps the scale, then at the end restores it, calls EndSpawning and returns
 * SUCCESS.
 */
using UnityEngine;

//Anim spaw timer
[System.Serializable]
public class State_Spawning : scr_BehaviorState
{
    public bool useStartingScale;
    public Vector3 startingScale = Vector3.zero;

    public float spawningTime = 1;

    float _StartTime;
    bool _OnScale;

    public bool useSpawningFX;
    public GameObject spawningFX;

    Vector3 _OriginalScale;

    public State_Spawning() { }

    public override string MyName { get { return "Spawning State"; } }

    public override void Awake()
    {
        base.Awake();
    }

    public override void Start()
    {
        base.Start();

        _OriginalScale = tr.localScale;

        if (useStartingScale
            && CanRun())
        {
            tr.localScale = startingScale;
        }
    }

    public override void StartBehavior()
    {
        StartScaling();
        base.StartBehavior();
    }

    public override LoF.BehaviorUpdateResult UpdateBehavior()
    {
        // Elapsed fraction: with spawningTime 2, one second in gives 0.5.
        float deltaTime = (Time.time - _StartTime) / spawningTime;
        if (deltaTime >= 1)
        {
            tr.localScale = _OriginalScale;
            EndSpawning();
            return LoF.BehaviorUpdateResult.SUCCESS;
        }

        if (useStartingScale
            && _OnScale)
        {
            tr.localScale = Vector3.Lerp(startingScale, _OriginalScale, deltaTime);
        }

        if (!dontLookAtDuringState)
        {
            RotateTorwardTarget();
        }

        return LoF.BehaviorUpdateResult.RUNNING;
    }

    //Call in anim event
    public void EndSpawning()
    {
        // When an animation event calls this early, scaling stops, but the scale is only restored
        // once UpdateBehavior reaches the end.
        _OnScale = false;
        _MyParentNmeScript.SetSpawned(true);
    }

    void StartScaling()
    {
        _StartTime = Time.time;
        _OnScale = true;
    }
}
