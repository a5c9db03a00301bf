using UnityEngine;
using System.Collections;

/// <summary>
/// Completes if stopCondition completes before duration runs out, and fails if time runs out first.
/// </summary>
public class GoalTimer : MissionGoal
{
    public MissionGoal stopCondition;
    public float duration;
    public Timer timer;

    public override void OnActivate()
    {
        StartCoroutine("Run");
    }

    public override void OnDeactivate()
    {
        StopCoroutine("Run");
    }

    private IEnumerator Run()
    {
        // A new Timer on each activation, so a restart begins at the full duration.
        timer = new Timer(duration);
        bool stopped = false;
        while (!stopped)
        {
            yield return null;
            stopped = timer.expired;
            // Checked after the expiry, so a stop in the same frame as expiry still counts as a
            // failure.
            if (stopCondition != null && stopCondition.completed)
            {
                stopped = true;
            }
        }
        if (! timer.expired)
        {
            completed = true;
        }
        else
        {
            failed = true;
        }
    }
}
