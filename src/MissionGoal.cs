/*
 * Base of all mission goals: a small state machine driven by the completed, failed and running
 * setters, each of which acts only when its value changes. Starting a goal clears its results and
 * calls OnActivate. Completing or failing stops the goal, runs the matching hook, then starts the
 * goals in unlocks or unlockOnFailure, and completion also stops those in deactivates. Subclasses
 * override the hooks and set completed or failed.
 */
using UnityEngine;
using System.Collections.Generic;

public abstract class MissionGoal : MonoBehaviour
{
    private bool _completed;
    private bool _failed;
    public List<MissionGoal> unlocks;
    public List<MissionGoal> deactivates;
    public List<MissionGoal> unlockOnFailure;

    public bool _running;
    
    public bool completed
    {
        get
        {
            return _completed;
        }
        set
        {
            if (_completed != value)
            {
                _completed = value;
                if (_completed)
                {
                    Complete();
                }
            }
        }
    }

    public bool failed
    {
        get
        {
            return _failed;
        }
        set
        {
            if (_failed != value)
            {
                _failed = value;
                if (_failed)
                {
                    Fail();
                }
            }
        }
    }

    public bool running
    {
        get
        {
            return _running;
        }
        set
        {
            if (_running != value)
            {
                _running = value;
                UpdateRunning();
            }
        }
    }

    private void UpdateRunning()
    {
        if (_running)
        {
            // Cleared first so a restarted goal can complete or fail again, since the setters
            // ignore a value that does not change.
            completed = false;
            failed = false;
            OnActivate();
        }
        else
        {
            OnDeactivate();
        }
    }

    private void Complete()
    {
        // Stopping first runs OnDeactivate before OnCompleted and before the next goals start.
        running = false;
        OnCompleted();

        foreach (MissionGoal goal in unlocks)
        {
            goal.running = true;
        }

        foreach (MissionGoal goal in deactivates)
        {
            goal.running = false;
        }
    }

    private void Fail()
    {
        running = false;
        OnFailure();

        foreach (MissionGoal goal in unlockOnFailure)
        {
            goal.running = true;
        }
    }

    private void Awake()
    {
        // A goal marked running in the inspector never passes through the setter, so it is started
        // here directly.
        if (_running)
        {
            completed = false;
            failed = false;
            OnActivate();
        }

        if (_completed)
        {
            Complete();
        }

        Initialize();
    }

    public virtual void Initialize()
    {

    }

    public virtual void OnActivate()
    {

    }

    public virtual void OnDeactivate()
    {

    }

    public virtual void OnCompleted()
    {
        
    }

    public virtual void OnFailure()
    {

    }
}
