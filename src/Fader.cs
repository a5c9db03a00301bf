/*
 * Draws a full-screen tint over the GUI and animates its alpha. Static calls create a Fader
 * GameObject on first use and run the Fade coroutine on it. OnGUI paints a white texture tinted
 * with the shared fadeColor whenever its alpha is above zero. A new fade stops a running one, and
 * Clear or Maxxed snap alpha to 0 or 1.
 */
using System.Collections;
using UnityEngine;

public class Fader : MonoBehaviour
{
    private static Fader _instance = null;
    private static bool fading = false;
    private static Color fadeColor = Color.black;

    /// <summary>
    /// A low GUI.depth draws on top of other OnGUI output, so the tint covers it.
    /// </summary>
    public const int fadeDepth = -1000;

    public static Fader instance
    {
        get
        {
            // After OnDisable clears this field, the next access builds a new object.
            if (_instance == null)
            {
                GameObject obj = new GameObject("Fader");
                _instance = (Fader)obj.AddComponent(typeof(Fader));
            }
            return _instance;
        }
    }

    private static Texture2D _white;

    public static Texture white
    {
        get
        {
            if (_white == null)
            {
                // The texture is plain white and is tinted by GUI.color when drawn, so it serves
                // any fade color.
                _white = new Texture2D(2, 2);
                Color[] set = new Color[] { Color.white, Color.white,
                                            Color.white, Color.white };
                _white.SetPixels(set);
                _white.Apply(false);
            }

            return _white;
        }
    }

    public static Color color
    {
        get
        {
            return fadeColor;
        }

        // Only RGB is copied, so setting a color mid-fade leaves the current opacity alone.
        set
        {
            fadeColor.r = value.r;
            fadeColor.g = value.g;
            fadeColor.b = value.b;
        }
    }

    private void OnDisable()
    {
        // Resets static state so a new instance starts clear instead of inheriting a half-finished
        // fade.
        _instance = null;
        fading = false;

        fadeColor.a = 0.0f;
    }

    private void OnGUI()
    {
        if (fadeColor.a > 0.0f)
        {
            GUI.depth = fadeDepth;
            GUI.color = fadeColor;
            Rect r = new Rect(0.0f, 0.0f, Screen.width, Screen.height);
            GUI.DrawTexture(r, white);
        }
    }

    public static Coroutine FadeIn(float time)
    {
        // The fade starts from the current alpha, so an interrupted fade continues from where it
        // stopped.
        if (fading) instance.StopAllCoroutines();

        return instance.StartCoroutine(
                instance.Fade(fadeColor.a, 0.0f, time));
    }

    public static Coroutine FadeOut(float time)
    {
        if (fading) instance.StopAllCoroutines();

        return instance.StartCoroutine(
                instance.Fade(fadeColor.a, 1.0f, time));
    }

    public static Coroutine FadeTo(float to, float time)
    {
        if (fading) instance.StopAllCoroutines();

        return instance.StartCoroutine(
                instance.Fade(fadeColor.a, to, time));
    }

    public static void Clear()
    {
        instance.StopAllCoroutines();
        fading = false;
        fadeColor.a = 0.0f;
    }

    public static void Maxxed()
    {
        instance.StopAllCoroutines();
        fading = false;
        fadeColor.a = 1.0f;
    }

    private IEnumerator Fade(float sourceAlpha, float targetAlpha, float time)
    {
        yield return null;
        fading = true;
        // Real time ignores Time.timeScale, so fades run while the game is paused. Example: 0 to 1
        // over 2 s gives alpha 0.25 after 0.5 s. A time of 0 skips the loop and sets the target at
        // once.
        float start = Time.realtimeSinceStartup;
        fadeColor.a = sourceAlpha;
        yield return null;
        while (Time.realtimeSinceStartup - start < time)
        {
            fadeColor.a = Mathf.Lerp(sourceAlpha, targetAlpha,
                          (Time.realtimeSinceStartup - start) / time);
            yield return null;
        }
        fadeColor.a = targetAlpha;
        fading = false;
    }
}
