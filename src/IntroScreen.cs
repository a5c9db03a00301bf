/*
 * Draws a mission intro screen through OnGUI: each frame it paints a story panel, a controls
 * legend and either a loading bar or a Play button. The Animation coroutine orders the panel's
 * sequence: fade in, then ScaleIn, then the movie pass, then the typed text. ScaleIn writes scale
 * and scaleCenter, and scalingComplete gates drawing of the portrait and texts.
 * AnimateTransmission, StartMovie, LoopMovie and MakeTextAppear then update transmissionColor,
 * frame and realText, which OnGUI reads. Play appears once the static scene has fully streamed,
 * and it fades out before loading that scene.
 */
using System;
using System.Collections;
using UnityEngine;

[Serializable]
public class LevelSetting
{
    public string name;
    public string storyText;
    public string screenName;
    public Texture2D loadScreenBackground;
}

[Serializable]
public class IntroScreen : MonoBehaviour
{
    /// <summary>
    /// Static, so it is shared by every instance; RenderProgress polls its stream progress and
    /// FadeOutAndGo loads it.
    /// </summary>
    public static string scene = "_Mission 1";

    public LevelSetting[] settings;
    public Texture2D barFill;
    public Texture2D movie;
    public int movieWidth;
    public int movieHeight;
    public float timePerCharacter = 0.1f;
    public float timePerFrame = 0.08f;
    /// <summary>
    /// Index where LoopMovie restarts; with a 4x4 sheet (16 frames) the loop replays frames 12 to
    /// 15.
    /// </summary>
    public int loopFrame = 12;
    public string keyboardSnd = "messagetyping";
    public string messageSnd = "messageopen";
    public string staticSnd = "bgstatic";
    public string staticStartSnd = "startstatic";

    Texture2D tex;
    Texture2D[] movieTex;
    string mainText;
    /// <summary>
    /// Prefix of mainText typed so far, grown by one character per timePerCharacter and drawn by
    /// RenderMainText.
    /// </summary>
    string realText;
    public string transmissionText;

    public GUIStyle buttonStyle;
    public GUIStyle helpTextStyle;
    public GUIStyle titleStyle;
    public GUIStyle transmissionStyle;
    public GUIStyle mainTextStyle;
    public GUIStyle playStyle;

    Translator translator;

    ManagedClip keyboardClip;
    ManagedClip messageClip;
    ManagedClip staticClip;
    ManagedClip startClip;

    private void RenderButton(string name)
    {
        Master2D.Image(name);
        string text = translator.Translate(Master2D.Content(name).text);
        GUI.Label(Master2D.Rectangle(name), text, buttonStyle);
    }

    private void RenderText(string name)
    {
        string text = translator.Translate(Master2D.Content(name).text);
        GUI.Label(Master2D.Rectangle(name), text, helpTextStyle);
    }

    private void RenderTransmission(string name)
    {
        GUI.color = transmissionColor;
        string text = translator.Translate(Master2D.Content(name).text);
        GUI.Label(Master2D.Rectangle(name), text, transmissionStyle);
        // Resetting to white keeps later GUI calls in the same pass from inheriting the
        // transmission alpha.
        GUI.color = Color.white;
    }

    private void RenderTitle(string name, string param)
    {
        // The single param fills the translated template, here the scene name passed by
        // RenderProgress.
        string text = translator.TranslateReplace(Master2D.Content(name).text, new string[] { param });
        GUI.Label(Master2D.Rectangle(name), text, titleStyle);
    }

    private void RenderMainText(string name)
    {
        GUI.Label(Master2D.Rectangle(name), realText, mainTextStyle);
    }

    private void RenderControls()
    {
        Master2D.Image("MOUSE_MOVE");
        Master2D.Image("MOUSE_BUTTON");
        Master2D.Image("MOUSE_SCROLL");

        RenderButton("SPACEBAR");
        RenderButton("KEY_P");
        RenderButton("KEY_Q");
        RenderButton("KEY_W");
        RenderButton("KEY_S");
        RenderButton("KEY_A");
        RenderButton("KEY_D");
        RenderButton("CTRLKEY");

        RenderText("MOVE_TEXT");
        RenderText("FIRE_TEXT");
        RenderText("BOT_TEXT");
        RenderText("SHIELD_TEXT");
        RenderText("ITEM_TEXT");
        RenderText("SCROLL_TEXT");
        RenderText("PAUSE_TEXT");
        RenderText("QUIT_TEXT");
    }

    private void RenderProgress()
    {
        float progress = Application.GetStreamProgressForLevel(scene);
        // Progress is a 0 to 1 fraction; below 1 the bar is drawn, at 1 the Play button replaces
        // it.
        if (progress >= 1)
        {
            // The fading check keeps clicks during the fade-out from starting FadeOutAndGo again.
            if (ButtonLibrary.SmallButton("PLAY_BUTTON", new GUIContent(translator.Translate("Play"))) && !fading)
            {
                StartCoroutine("FadeOutAndGo");
            }
        }
        else
        {
            Master2D.Image("BAR");
            Utils.SimpleStatBar(Master2D.Rectangle("BAR"), barFill, progress, DrainDirection.left);
            RenderTitle("BAR_TEXT", IntroScreen.scene);
        }
    }

    Vector2 scaleCenter;
    Vector2 scale;

    void RenderStory()
    {
        GUIUtility.ScaleAroundPivot(scale, scaleCenter);
        Master2D.Image("STORY_BG");
        // ScaleAroundPivot altered GUI.matrix for the background only; restoring identity keeps
        // the portrait, texts and controls unscaled.
        GUI.matrix = Matrix4x4.identity;

        // This makes sure we don't start texting and "animating" until after the scale is finished
        if (scalingComplete)
        {
            GUI.DrawTexture(Master2D.Rectangle("PORTRAIT"), movieTex[frame]);
            RenderTransmission("TRANSMISSION_TEXT");
            RenderMainText("MAIN_TEXT");
        }
    }

    IEnumerator Animation()
    {
        Fader.Maxxed();
        yield return Fader.FadeIn(0.3f);

        // Waiting on ScaleIn means scalingComplete is set only after the scale ends;
        // AnimateTransmission is not awaited, so its fade runs alongside the movie.
        yield return StartCoroutine("ScaleIn");
        scalingComplete = true;
        StartCoroutine("AnimateTransmission");

        yield return StartCoroutine("StartMovie");
        yield return StartCoroutine("MakeTextAppear");

    }

    bool scalingComplete;
    bool fading;

    Color transmissionColor;

    // This animates the color in of the transmission text
    IEnumerator AnimateTransmission()
    {
        float t = 0.0f;
        while (t < 0.8f)
        {
            // Alpha is t / 0.8, so each 0.08 second step adds 0.1 alpha.
            transmissionColor = new Color(1.0f, 1.0f, 1.0f, t / 0.8f);
            yield return new WaitForSeconds(0.08f);
            t += 0.08f;
        }
    }

    // This handles the initial scale animation
    IEnumerator ScaleIn()
    {
        float animationDuration = 0.8f;
        Timer timer = new Timer(animationDuration);
        float yOffset = 100f;
        while (timer.time < animationDuration)
        {
            float t = Catmullrom.time(animationDuration, timer.time);
            Vector3 p0 = new Vector3(0.1f, 0.1f);
            Vector3 p1 = new Vector3(0.5f, 0.02f);
            Vector3 p2 = new Vector3(0.75f, 0f);
            Vector3 output = Catmullrom.Interpolate(t, p0, p1, p2, p2);

            scaleCenter = new Vector2(480f, 270f + (yOffset * output.y));
            // Output x shrinks the vertical scale as 1 - x, and output y lowers the pivot from 270
            // by up to yOffset pixels.
            scale = new Vector2(1f, 1f - output.x);

            // Yielding 0 resumes next frame, so the scale updates once per frame.
            yield return 0;
        }
    }

    int frame;
    IEnumerator StartMovie()
    {
        for(frame = 0; frame < movieWidth * movieHeight; frame++)
        {
            // With the default 0.08 seconds per frame, the message sound plays about 0.4 seconds
            // into the movie.
            if (frame == 5) { messageClip.PlayOnce(); }
            yield return new WaitForSeconds(timePerFrame);
        }

        AudioSource clip = staticClip.PlayLooping();
        // The static loop starts silent and the channel fades it in, avoiding a sudden burst.
        clip.volume = 0;
        staticClip.channel.FadeSingleSource(staticClip, clip, 0.8f, 1f);

        // LoopMovie is started, not awaited, so Animation moves on to MakeTextAppear while frames
        // keep cycling.
        StartCoroutine("LoopMovie");
    }

    IEnumerator LoopMovie()
    {
        for (; ;)
        {
            // When the inner loop ends, frame is reset with no yield in between, so OnGUI never
            // reads an index past the last texture.
            for (frame = loopFrame; frame < movieWidth * movieHeight; frame++)
            {
                yield return new WaitForSeconds(timePerFrame);
            }
        }
    }

    IEnumerator MakeTextAppear()
    {
        AudioSource audioSource = keyboardClip.PlayLooping();

        // The text drawn so far
        var sb = new System.Text.StringBuilder("", mainText.Length);

        for (int i = 0; i < mainText.Length; i++)
        {
            yield return new WaitForSeconds(timePerCharacter);
            sb.Append(mainText[i]);
            realText = sb.ToString();
        }

        // Stops the typing loop once the last character is shown.
        keyboardClip.CleanUp(audioSource);
    }

    IEnumerator FadeOutAndGo()
    {
        // Set before the fade so the Play button is ignored during it.
        fading = true;
        yield return Fader.FadeOut(0.3f);
        Utils.LoadScene(scene);
    }

    void OnGUI()
    {
        // The story panel is drawn first, so the controls and progress elements paint over it.
        RenderStory();
        RenderControls();
        RenderProgress();
    }

}
