/*
 * Requirement kinds with explicit values: deluxe 0 and score 1.
 */
using UnityEngine;

public enum RequirementType
{
	deluxe = 0,
	score = 1
};
