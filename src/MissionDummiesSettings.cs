/*
 * In Awake, hands the dummy mission popup its text parameters: first the kill goal's target count,
 * then the timer goal's duration in seconds, which are also logged.
 */
using UnityEngine;

public class MissionDummiesSettings : MonoBehaviour
{
    public GoalKillAll killAllDummies;
    public GoalTimer goalTimer;
    public GoalPopup targetPopup;
    private int totalDummies;
    private float missionTime;

    private void Awake()
    {
        totalDummies = killAllDummies.totalTargets;
        missionTime = goalTimer.duration;
        Debug.Log("Kill "+ totalDummies +" dummies in "+ missionTime + " second(s)");
        string[] popupParams = new string[2];
        popupParams[0] = totalDummies.ToString();
        popupParams[1] = missionTime.ToString();
        targetPopup.AddParameters(popupParams);
    }
}
