/*
 * Shows a translated popup for a mission goal and completes the goal when the player dismisses it.
 * Start copies the styles from the scene's PopupStyleContainer and keeps the component disabled
 * until the translator is ready, so OnGUI never draws without one. On activation the popup either
 * fades in or appears at once. A click on the popup fades it out and then completes the goal,
 * while a release of the Use button completes it at once. Completion runs MissionGoal's Complete,
 * whose OnDeactivate call stops the button polling and unpauses the mouse.
 */
using UnityEngine;
using System.Collections;

public class GoalPopup : MissionGoal
{
    public string headerText = "Headtext";
    public string bodyText = "BodyText";
    public string promptText = "PromptNext";
    public string popupTextSubject = "tutorial";
    public bool fadePopup = true;
    public float fadeInTime = 0.3f;
    public float fadeOutTime = 0.1f;
    public bool playActivateSound = true;

    protected ManagedClip snd_popup;
    protected GUIStyle popupStyle;
    protected GUIStyle headerStyle;
    protected GUIStyle bodyStyle;
    protected GUIStyle promptStyle;
    protected Translator lang;
    /// <summary>
    /// Substitution values for the body text, set through AddParameters; while null, the body is
    /// only translated.
    /// </summary>
    protected string[] textParameters;
    protected float guiAlpha;
    protected bool clicked;
    
    private IEnumerator Start()
    {
        PopupStyleContainer container = FindObjectOfType(typeof(PopupStyleContainer)) as PopupStyleContainer;
        popupStyle = container.backgroundStyle;
        headerStyle = container.headerStyle;
        bodyStyle = container.bodyStyle;
        promptStyle = container.promptStyle;

        // A disabled behaviour gets no OnGUI calls, so drawing waits until lang is set below.
        enabled = false;
        if (running)
        {
            Fader.Maxxed();
        }

        lang = Languages.GetTranslator(popupTextSubject);
        yield return Languages.WaitForTranslator();

        enabled = true;
        if (running)
        {
            yield return Fader.FadeIn(0.3f);
        }
    }

    public void AddParameters(string[] parameters)
    {
        textParameters = parameters;
    }

    public override void OnActivate()
    {
        if (fadePopup)
        {
            // Fade(1) runs from alpha 0 to 1 over fadeInTime.
            StartCoroutine("Fade", 1f);
        }
        else 
        { 
            guiAlpha = 1; 
        }

        if (playActivateSound)
        {
            ManagedAudio.GetClip("batbotnotifymessage").PlayOnce();
        }

        StartCoroutine("CheckButton");
    }
    public override void OnDeactivate()
    {
        StopCoroutine("CheckButton");
        MouseManager.paused = false;
    }

    private IEnumerator CheckButton()
    {
        // Waits one frame before pausing the mouse, and one more before the first button check.
        yield return null;
        MouseManager.paused = true;
        while (true)
        {
            yield return null;
            if (Input.GetButtonUp("Use"))
            {
                // Completing calls OnDeactivate through MissionGoal, which stops this loop.
                completed = true;
            }
        }
    }

    protected IEnumerator Fade(float targetAlpha)
    {
        // The start is always the opposite extreme, not the current guiAlpha, so a fade begun
        // mid-way jumps to that extreme first.
        float from = 1f - targetAlpha;
        float to = targetAlpha;
        // A rising alpha fades in over fadeInTime, a falling one out over fadeOutTime.
        float time = to > from ? fadeInTime : fadeOutTime;
        // A Timer runs on Time.time, so the fade follows game time.
        Timer timer = new Timer(time);
        while (!timer.expired)
        {
            yield return null;
            guiAlpha = Mathf.Lerp(from, to, timer.progress);
        }
        // Sets the exact end value, since the last lerp inside the loop can stop short of it.
        guiAlpha = to;
    }

    private IEnumerator FadeOutAndGo()
    {
        ManagedAudio.GetClip("buttonpress").PlayOnce();
        yield return StartCoroutine("Fade", 0);
        completed = true;
    }

    public void OnGUI()
    {
        GUI.color = new Color(1, 1, 1, guiAlpha);
        if (running && !completed)
        {
            GUI.depth = GUIDepthManager.GetDepth(GUIType.popup);
            Rect messageRect = Master2D.Rectangle("MessagePopup");
            Rect headerRect = Master2D.Rectangle("popupHeader");
            Rect bodyRect = Master2D.Rectangle("popupBody");
            Rect promptRect = Master2D.Rectangle("popupPrompt");

            // An invisible button over the whole popup catches clicks; clicked keeps a second
            // click from starting another fade-out.
            if (GUI.Button(messageRect, "", GUIStyle.none) && !clicked)
            {
                clicked = true;
                StartCoroutine("FadeOutAndGo");
            }
            GUI.Label(messageRect, "", popupStyle);
            GUI.Label(headerRect, lang.Translate(headerText), headerStyle);
            string translatedBodyText = lang.Translate(bodyText);
            if (textParameters != null)
            {
                // MissionDummiesSettings, for example, passes the dummy count and the time limit
                // here.
                GUI.Label(bodyRect, lang.MultiTranslateReplace(bodyText, textParameters), bodyStyle);
            }
            else
            {
                GUI.Label(bodyRect, translatedBodyText, bodyStyle);
            }
            GUI.Label(promptRect, lang.Translate(promptText), promptStyle);
        }
    }

}
