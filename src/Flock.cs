/*
 * Holds a group of members and pushes apart every active pair that comes inside each other's
 * influence range.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class Flock
{

    public List<FlockMember> members;

    private const float conflictAngle = -0.8f;

    public Flock()
    {
        members = new List<FlockMember>();
    }

    public void AddMember(FlockMember f)
    {
        members.Add(f);
    }

    private void Compare(FlockMember a, FlockMember b)
    {
        Vector3 delta = b.position - a.position;
        float dist  = delta.magnitude;
        // This is the unit direction from a to b, and coincident members use forward to avoid
        // dividing by zero.
        Vector3 uDelta = (dist != 0) ? delta / dist : Vector3.forward;

        bool aInB = (dist < a.influenceRange);
        bool bInA = (dist < b.influenceRange);

        if (aInB)
        {
            //b should avoid
            float str = Mathf.Pow(1.0f - (dist / a.influenceRange), 2);
            // Strength falls quadratically from 1 at contact to 0 at the range edge, so half the
            // range gives 0.25. Each member's range is checked on its own, so the push can be
            // one-sided.
            b.ApplyRepulseForce(uDelta * str);
        }

        if (bInA)
        {
            //a should avoid
            float sstr = Mathf.Pow(1.0f - (dist / b.influenceRange), 2);
            a.ApplyRepulseForce(-uDelta * sstr);
        }
    }

    public void DoUpdate()
    {
        for (int i = 0; i < members.Count; i++)
        {
            if (!members[i].isActive) continue;
            // Starting at i+1 visits each unordered pair once, and Compare applies both
            // directions.
            for (int j = i + 1; j < members.Count; j++)
            {
                if (!members[j].isActive) continue;
                Compare(members[i], members[j]);
            }
        }
    }
}
