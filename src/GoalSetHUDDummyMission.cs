/*
 * While running, rewrites the HUD mission text every frame with the targets left, the player's
 * accuracy and the seconds left on the linked GoalTimer.
 */
using UnityEngine;
using System.Collections;

public class GoalSetHUDDummyMission : MissionGoal
{
    private Translator lang;
    private GameObject hud;
    private InGameHUD igh;

    public PlayerCombat combat;
    public GoalTimer timer;
    public GoalKillAll kills;
    public string missionIdentifier;
    private string missionDescription;

    private void Start()
    {
        lang = Languages.GetTranslator("tutorial");
        hud = GameObject.Find("HUD");
        igh = hud.GetComponent<InGameHUD>();
    }

    public override void OnActivate()
    {
        StartCoroutine("Show");
    }

    public override void OnDeactivate()
    {
        StopCoroutine("Show");
    }

    private IEnumerator Show()
    {
        // Runs every frame until OnDeactivate stops it.
        while (true)
        {
            // Accuracy is scaled by 100 and shown without decimals, so 0.82 reads 82; remaining
            // time is clamped at zero, so an expired timer never shows a negative count.
            string description = lang.TranslateReplace("DummyCount", kills.remainingTargets.ToString(), kills.totalTargets.ToString())
                                + "\n" + lang.TranslateReplace("Accuracy", (combat.accuracy * 100).ToString("F0"))
                                + "\n" + lang.TranslateReplace("Time", Mathf.Max(0, timer.timer.remaining).ToString("F0"));
            igh.SetMissionDescription(description);

            yield return null;
        }
    }
}
