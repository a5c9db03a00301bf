/*
 * Five selection states; locked is listed first, so it is the default value.
 */
using UnityEngine;

public enum SelectMode {
	locked,
	available,
	dragged,
	used,
	forced
}
