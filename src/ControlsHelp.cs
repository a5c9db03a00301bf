/*
 * Draws a controls help overlay of key and mouse images with translated labels, positioned by
 * named Master2D elements. Start keeps the component disabled, which stops OnGUI from being
 * called, until the translator has loaded. After that, OnGUI redraws everything on each GUI pass.
 */
using UnityEngine;
using System.Collections;

public class ControlsHelp : MonoBehaviour {
    public GUIStyle buttonStyle;
    public GUIStyle helpTextStyle;

    Translator translator;

    IEnumerator Start() {
        // Don't render until the translations are ready
        enabled = false;
        translator = Languages.GetTranslator("loadingscreen");

        // Wait until translations are loaded into memory
        yield return Languages.WaitForTranslator();
        enabled = true;
    }

    /// <summary>
    /// Draws the element's image, then its translated caption on the same element's rectangle in
    /// buttonStyle.
    /// </summary>
    void RenderButton(string name) {
        Master2D.Image(name);
        string content = translator.Translate(Master2D.Content(name).text);
        GUI.Label(Master2D.Rectangle(name), content, buttonStyle);
    }

    void RenderText(string name) {
        string content = translator.Translate(Master2D.Content(name).text);
        GUI.Label(Master2D.Rectangle(name), content, helpTextStyle);
    }

    void RenderControls() {
        Master2D.Image("MOUSE_MOVE");
        Master2D.Image("MOUSE_BUTTON");
        RenderButton("SPACEBAR");
        RenderButton("KEY_P");
        RenderButton("KEY_Q");
        RenderButton("KEY_W");
        RenderButton("KEY_S");
        RenderButton("KEY_A");
        RenderButton("KEY_D");
        RenderButton("CTRLKEY");
        RenderButton("KEY_Z");
        RenderButton("KEY_X");
        RenderText("MOVE_TEXT");
        RenderText("FIRE_TEXT");
        RenderText("BOT_TEXT");
        RenderText("SHIELD_TEXT");
        RenderText("ITEM_TEXT");
        RenderText("SCROLL_TEXT");
        RenderText("PAUSE_TEXT");
        RenderText("QUIT_TEXT");

        // The logo is optional, so it is drawn only when the element exists.
        if (Master2D.HasElement2D("CONTROLS_STICKY_LOGO"))
            Master2D.Image("CONTROLS_STICKY_LOGO");
    }

    void OnGUI() {
        // A depth of -10 puts this overlay in front of OnGUI scripts with a higher depth.
        GUI.depth = -10;
        RenderControls();
    }
}
