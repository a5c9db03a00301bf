/*
 * Names three AI movement kinds, numbered in order: stand 0, walk 1, run 2.
 */
using UnityEngine;

public enum AIMoveType
{
	stand,
	walk,
	run
}
