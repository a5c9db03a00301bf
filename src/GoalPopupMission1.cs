/*
 * Works like its base popup goal, with its own copy of the startup and drawing steps, and also
 * draws the zapIcon texture in the popupPicture rectangle. Start repeats the base setup, so the
 * styles and the translator are loaded before drawing is enabled.
 */
using System.Collections;
using UnityEngine;

public class GoalPopupMission1 : GoalPopup
{
    public Texture2D zapIcon;

    /// <summary>
    /// Declared with new so that this class has its own Start; its steps match the base one,
    /// including keeping the component disabled until the translator is ready.
    /// </summary>
    private new IEnumerator Start()
    {
        PopupStyleContainer container = FindObjectOfType(typeof (PopupStyleContainer)) as PopupStyleContainer;
        popupStyle = container.backgroundStyle;
        headerStyle = container.headerStyle;
        bodyStyle = container.bodyStyle;
        promptStyle = container.promptStyle;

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

    private void OnGUI()
    {
        GUI.color = new Color(1, 1, 1, guiAlpha);
        if (running && !completed)
        {
            GUI.depth = GUIDepthManager.GetDepth(GUIType.popup);
            Rect messageRect = Master2D.Rectangle("MessagePopup");
            Rect headerRect = Master2D.Rectangle("popupHeader");
            Rect bodyRect = Master2D.Rectangle("popupBody");
            Rect promptRect = Master2D.Rectangle("popupPrompt");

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
                GUI.Label(bodyRect, lang.MultiTranslateReplace(bodyText, textParameters), bodyStyle);
            }
            else
            {
                GUI.Label(bodyRect, translatedBodyText, bodyStyle);
            }
            GUI.Label(promptRect, lang.Translate(promptText), promptStyle);
            // Drawn last, so the icon sits above the labels.
            GUI.DrawTexture(Master2D.Rectangle("popupPicture"), zapIcon);
        }
    }
}
