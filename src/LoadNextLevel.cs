/*
 * On start, loads the scene whose build index follows the current one.
 */
using UnityEngine;

public class LoadNextLevel : MonoBehaviour
{
	void Start ()
	{
		Utils.LoadScene( Application.loadedLevel + 1 );
	}
}
