/*
 * Static tally of one level's play: shots, hits, per-weapon fire weight, captures and elapsed time
 * against a limit. Reset must run before time, timeMultiplier or Finish read the timer. Shot, hit
 * and capture counts change only between Reset and Finish, and Finish freezes the time.
 */
using UnityEngine;
using System.Collections.Generic;

public class MissionStats
{
    private static int _bulletsFired = 0;
    private static int _bulletsHit = 0;
    private static int _captureCount = 0;
    private static Timer timer;
    private static bool running;
    private static float finalTime;
    private static Dictionary<string, int> firedPerWeapon = new Dictionary<string, int>();
    private static float offset = 0;

    public static float accuracy
    {
        get
        {
            // An empty shot count divides by 1, so no shots gives 0; 8 fired and 6 hit give 0.75.
            return (float)_bulletsHit / (_bulletsFired <= 0 ? 1 : _bulletsFired);
        }
    }

    public static float captures
    {
        get
        {
            return _captureCount;
        }
    }

    public static int bulletsHit
    {
        get
        {
            return _bulletsHit;
        }
    }

    public static int bulletsFired
    {
        get
        {
            return _bulletsFired;
        }
    }

    public static float time
    {
        get
        {
            if (running)
            {
                return timer.time;
            }
            else
            {
                return finalTime;
            }
        }
    }

    public static float timeMultiplier
    {
        get {
            if (running) {
                return Mathf.Clamp01(1 - timer.progress) ;
            }
            else
            {
                // After Finish, the share of the limit used is frozen: 30 of 120 seconds gives
                // 0.75, and any time past the limit clamps to 0.
                return Mathf.Clamp01(1-  finalTime / timer.duration);
            }
        }
    }

    public static string favoriteWeapon
    {
        get
        {
            string favorite = "none";
            int max = -1;
            foreach (KeyValuePair<string, int> pair in firedPerWeapon)
            {
                if (pair.Value > max)
                {
                    max = pair.Value;
                    favorite = pair.Key;
                }
            }
            return favorite;
        }
    }

    /// <summary>
    /// Clears every counter and starts counting again, with levelTime seconds as the time limit.
    /// </summary>
    public static void Reset(float levelTime)
    {
        _bulletsFired = 0;
        _bulletsHit = 0;
        _captureCount = 0;
        firedPerWeapon.Clear();
        finalTime = 0;
        timer = new Timer(levelTime);
        running = true;
    }

    public static void Finish()
    {
        running = false;
        finalTime = timer.time;
    }

    public static void BulletFired(string weaponName, int fireWeight)
    {
        if (running)
        {
            // Each call counts as one bullet for accuracy, while fireWeight only feeds the
            // per-weapon tally.
            _bulletsFired++;
            if (! firedPerWeapon.ContainsKey(weaponName))
            {
                firedPerWeapon.Add(weaponName, 0);
            }
            firedPerWeapon[weaponName] += fireWeight;
        }
    }

    public static void BulletHit()
    {
        if (running)
        {
            _bulletsHit++;
        }
    }

    public static void Capture(Vector3 position)
    {
        // Points are truncated after scaling, so a modifier of 1.25 gives 12.
        int points = (int)(10 * GameSettings.GetScoreModifier());
        Floater.text = points.ToString();
        Floater.Spawn(position + Vector3.up * (1 + offset), 1);
        // Cycles through 0, 1 and 2, so successive floaters are staggered 1, 2 and 3 units above
        // the capture point.
        offset = (offset + 1) % 3;
        // Score is added even outside Reset and Finish; only the capture count is gated.
        Score.Add(points);
        if (running)
        {
            _captureCount++;
        }
    }
}
