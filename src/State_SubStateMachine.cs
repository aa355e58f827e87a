/*
 * Runs a list of child behavior states side by side as one state. Each UpdateBehavior first ends
 * and drops children that failed or can no longer run, then starts any listed child that can run.
 * It then updates every active child that is not frozen and stores that child's result for the
 * next pass. The machine itself always reports SUCCESS, and EndBehavior ends every listed child,
 * whether active or not.
 */
using System.Collections.Generic;
using UnityEngine;

public class State_SubStateMachine : scr_BehaviorState
{
    public List<scr_BehaviorState> behaviorList;

    public State_SubStateMachine() { }

    public override string MyName { get { return "Sub State Machine"; } }

    public HashSet<scr_BehaviorState> CurrentBehaviorSet { get; set; }

    public override void StartBehavior()
    {
        base.StartBehavior();

        // The set is created here, so UpdateBehavior needs StartBehavior to have run first.
        CurrentBehaviorSet = new HashSet<scr_BehaviorState>();
    }

    public override LoF.BehaviorUpdateResult UpdateBehavior()
    {
        UpdateCurrentBehavior();

        if (CurrentBehaviorSet.Count > 0)
        {
            foreach (scr_BehaviorState currentBehavior in CurrentBehaviorSet)
            {
                // Run this state only if it is not freezed
                if (currentBehavior.stateFreezed)
                    continue;

                currentBehavior.RunUpdate();

                currentBehavior.updateResult = currentBehavior.UpdateBehavior();
            }
        }

        // Always success ! Until a state in the list is running
        return LoF.BehaviorUpdateResult.SUCCESS;
    }

    void UpdateCurrentBehavior()
    {
        //  Remove First
        foreach (scr_BehaviorState behavior in behaviorList)
        {
            // Both passes enumerate behaviorList rather than the set, so removing from or adding
            // to the set never disturbs the loop.
            if (CurrentBehaviorSet.Contains(behavior))
            {
                if (behavior.updateResult == LoF.BehaviorUpdateResult.FAILURE ||
                    !behavior.CanRun())
                {
                    behavior.EndBehavior();
                    CurrentBehaviorSet.Remove(behavior);
                }
            }
        }

        //  Add after
        foreach (scr_BehaviorState behavior in behaviorList)
        {
            if (!CurrentBehaviorSet.Contains(behavior) &&
                behavior.CanRun())
            {
                CurrentBehaviorSet.Add(behavior);
                behavior.StartBehavior();
            }
        }
    }

    public override void EndBehavior(bool resetCool = true)
    {
        foreach (scr_BehaviorState behavior in behaviorList)
        {
            behavior.EndBehavior();
        }

        base.EndBehavior(resetCool);
    }
}
