/*
 * Builds flocks from GameObjects and updates every registered flock on each physics step.
 */
using System.Collections.Generic;
using UnityEngine;

public class FlockManager : MonoBehaviour
{
    private List<Flock> flocks;

    private void Awake()
    {
        flocks = new List<Flock>();
    }

    public Flock AddFlock(List<GameObject> obs)
    {
        Flock f = new Flock();
	flocks.Add(f);
        foreach (GameObject ob in obs)
        {
            // The member component may sit on the object or any descendant, and the first one
            // found is used.
            FlockMember oFlocker = (FlockMember)ob.GetComponentInChildren(
                                        typeof(FlockMember));
            f.AddMember(oFlocker);
        }
	return f;
    }

    public void AddFlock(Flock f)
    {
    	flocks.Add(f);
    }

    private void FixedUpdate()
    {
	foreach (Flock f in flocks)
	{
            f.DoUpdate();
	}
    }
}
