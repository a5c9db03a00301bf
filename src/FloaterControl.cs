/*
 * Draws one text label that rises from its spawn point along world up by speed times timer.time
 * and fades out. Once the Timer tests false, the object is handed to Utils.SafeDestroy.
 */
using UnityEngine;

public class FloaterControl : MonoBehaviour
{
    public float speed = 1.0f;
    public float timeOut = 2.0f;
    public float fadeAt = 1.6f;
    public GUIStyle textStyle;

    private GUIContent _text;
    public string text
    {
        get { return _text.text; }
        set { _text = new GUIContent(value); }
    }

    private Camera cam;
    private Timer timer;

    private void Start()
    {
        cam = Camera.main;
        timer = new Timer(timeOut);
    }

    private void OnGUI()
    {
        // OnGUI runs for several events per frame, and drawing only on Repaint draws the label
        // once per frame.
        if (Event.current.type == EventType.Repaint)
        {
            if (!timer) Utils.SafeDestroy(gameObject);

            Vector3 screenPoint = cam.WorldToScreenPoint(
                            transform.position +
                            Vector3.up * speed * timer.time);

            // A negative z means the point is behind the camera, so nothing is drawn.
            if (screenPoint.z < 0) return;

            // Alpha is 1 until fadeAt seconds, then falls to 0 at timeOut; e.g. fading from 1.6 s
            // to 2.0 s, 1.8 s gives 0.5. Values above 1 are possible before fadeAt.
            GUI.color = new Color(1.0f, 1.0f, 1.0f,
                        1.0f - ((timer.time - fadeAt) / (timeOut - fadeAt)));

            Vector2 textSize = textStyle.CalcSize(_text);
            // Screen space has y rising from the bottom while GUI space has y falling from the
            // top, hence Screen.height minus y.
            Rect rect = new Rect(screenPoint.x - textSize.x * 0.5f,
                            Screen.height -
                            (screenPoint.y - textSize.y * 0.5f),
                            textSize.x, textSize.y);

            GUI.Label(rect, _text, textStyle);
        }
    }
}
