/*
 * Three audio settings, numbered in order: off 0, sfx 1, on 2.
 */
using UnityEngine;

public enum AudioMode {
	off,
	sfx,
	on
}
