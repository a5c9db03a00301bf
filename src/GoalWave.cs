/*
 * Starts an enemy wave through a RoadblockManager and switches to battle music. Once the manager
 * reports the waves finished, the goal completes, restores level music and shows the current
 * waypoint again.
 */
using UnityEngine;
using System.Collections;

public class GoalWave : MissionGoal
{
    public RoadblockManager manager;
    public string activationSoundId = "alarm";
    private NavigationSystem navigation;

    private void Start()
    { 
        foreach (GameObject hudObject in GameObject.FindGameObjectsWithTag("HUD"))
        {
            NavigationSystem navigationSystem = hudObject.GetComponent<NavigationSystem>();
            if (navigationSystem != null)
            {
                // When several HUD-tagged objects carry one, the last one found is kept.
                navigation = navigationSystem;
            }
        }
        
        if (manager == null)
        {
            manager = GetComponent<RoadblockManager>();
        }
    }

    public override void OnActivate()
    {
        // A missing clip is skipped rather than played.
        ManagedClip clip = ManagedAudio.GetClip(activationSoundId);
        if (clip != null)
        {
            clip.PlayOnce();
        }
        manager.Spawn();
        StartCoroutine("WaitForWaves");
        GameMusic.PlayMusic(GameMusic.battleMusic);
    }

    private IEnumerator WaitForWaves()
    {
        yield return manager.WaitUntilFinished();
        completed = true;
        navigation.ShowCurrentWaypoint();
        GameMusic.PlayMusic(GameMusic.levelMusic);
    }
}
