/*
 * On activation, sets the HUD mission text to the tutorial translation of missionIdentifier, using
 * the InGameHUD found on the object named HUD.
 */
using UnityEngine;

public class GoalSetHUDMissionDescription : MissionGoal
{
    private Translator lang;
    private GameObject hud;
    private InGameHUD igh;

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
        igh.SetMissionDescription(lang.Translate(missionIdentifier));
    }
}
