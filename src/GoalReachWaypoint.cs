/*
 * Completes when an object tagged playerTag enters this object's trigger while the goal runs, and
 * shows its child renderers only while it is running.
 */
using UnityEngine;

public class GoalReachWaypoint : MissionGoal
{
    public string playerTag = "Player";
    public bool playSoundOnReached = true;

    private void OnTriggerEnter(Collider c)
    {
        if (running && !completed && c.tag == playerTag)
        {
            completed = true;
        }
    }
    public override void Initialize()
    {
        // Called from MissionGoal's Awake, this matches visibility to the starting state, so the
        // marker of a goal that is not yet running stays hidden.
        if (!running)
        {
            OnDeactivate();
        }
        else
        {
            OnActivate();
        }
    }

    public override void OnActivate()
    {
        Renderer[] rends = GetComponentsInChildren<Renderer>();
        foreach (Renderer rend in rends)
        {
            rend.enabled = true;
        }
    }

    public override void OnDeactivate()
    {
        Renderer[] rends = GetComponentsInChildren<Renderer>();
        foreach (Renderer rend in rends)
        {
            rend.enabled = false;
        }
    }

    public override void OnCompleted()
    {
        if (playSoundOnReached)
        {
            ManagedAudio.GetClip("batbotnotifywaypoint").PlayOnce();
        }
    }
}
