/*
 * Formats a name for logs: quoted for Unity objects, placeholder otherwise.
 */
using UnityEngine;

public class DebugUtils : MonoBehaviour {
	
	public static string GetObjectName(object o) {
		Object obj = o as Object;
		return obj == null ? "<not an Object>" : "\"" + obj.name + "\"";
	}
}
