using UnityEngine;
using System.Collections.Generic;


/// <summary>
/// Fixed GUI depths per GUIType; in IMGUI a lower depth draws on top, so hud is frontmost and
/// statusbar rearmost.
/// </summary>
public class GUIDepthManager
{
    private static bool _initialized = false;
    private static Dictionary<GUIType, int> _depths;

    /// <summary>
    /// Initializes the depth manager.
    /// </summary>
    private static void Initialize()
    {
        // Lazily built on first GetDepth call.
        if (_initialized) return;
        _depths = new Dictionary<GUIType, int>();
        _depths.Add(GUIType.statusbar, 0);
        _depths.Add(GUIType.crosshair, -1);
        _depths.Add(GUIType.message, -2);
        _depths.Add(GUIType.popup, -3);
        _depths.Add(GUIType.hud, -4);
        _initialized = true;
    }

    /// <summary>
    /// Returns a standardized GUI depth depending on the type of the GUIController.
    /// </summary>
    /// <param name="type">Type of the GUIController requesting a new depth.</param>
    /// <returns>A standardized GUI depth for the specified type.</returns>
    public static int GetDepth(GUIType type)
    {
        Initialize();

        int returnValue = 0;

        // Types not in the table get depth 0, the same as statusbar.
        if (_depths.ContainsKey(type))
            returnValue = _depths[type];

        return returnValue;
    }
}
