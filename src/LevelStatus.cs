/*
 * Global flag telling whether the current level was entered by a reload; OnReloaded sets it and
 * OnNewLevel clears it.
 */
using UnityEngine;

public class LevelStatus
{
    private static bool _reloaded = false;

    public static void OnReloaded()
    {
        _reloaded = true;
    }

    public static void OnNewLevel()
    {
        _reloaded = false;
    }

    public static bool reloaded
    {
        get
        {
            return _reloaded;
        }
    }
}
