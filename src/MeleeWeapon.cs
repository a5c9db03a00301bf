/*
 * Marker component whose only data is a lethal flag for other code to read.
 */
using UnityEngine;

public class MeleeWeapon : MonoBehaviour
{
	public bool lethal;
}
