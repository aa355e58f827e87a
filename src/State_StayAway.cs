/*
 * Extends the burst combat state so that no new target is sought while the current target is
 * behind the enemy.
 */
using UnityEngine;

[System.Serializable]
public class State_StayAway : State_BurstCombatInArea
{
    public State_StayAway() { }

    public override string MyName { get { return "Stay Away"; } }

    protected override bool IsTimeBeforeFindNewTargetIsOver()
    {
        return base.IsTimeBeforeFindNewTargetIsOver() &&
            !IsTargetBehind();
    }

    /// <summary>
    /// Both points are flattened to the same height, and a dot product of zero, exactly to the
    /// side, counts as behind.
    /// </summary>
    private bool IsTargetBehind()
    {
        Vector3 target = _MyParentNmeScript.GetTarget(headToParameters).transform.position;
        target.y = 1;
        Vector3 position = transform.position;
        position.y = 1;

        Vector3 toTarget = (target - position).normalized;

        float dot = Vector3.Dot(toTarget, transform.forward);
        return dot <= 0.0f && dot >= -1.0f;
    }
}
