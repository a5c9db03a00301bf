/*
 * Two score operations, commit or reset; commitScore is the default 0.
 */
using UnityEngine;

public enum ScoreAction
{
	commitScore,
	resetScore
}
