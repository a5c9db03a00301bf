/*
 * Scene holder for the GUI styles that popup goals copy in their Start.
 */
using UnityEngine;

class PopupStyleContainer : MonoBehaviour
{
    public GUIStyle backgroundStyle;
    public GUIStyle headerStyle;
    public GUIStyle bodyStyle;
    public GUIStyle promptStyle;
    public GUIStyle buttonStyle;
}
