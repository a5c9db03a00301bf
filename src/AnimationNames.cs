/*
 * Holds animation clip names as constants so scripts share one spelling; shoot and attack name the
 * same clip, and standup maps to "rise".
 */
using UnityEngine;

public class AnimationNames : MonoBehaviour 
{
	public const string stand = "stand";
	public const string run = "run";
	public const string attack = "attack";
	public const string attackLoop = "attackloop";
	public const string strafeL = "strafe left";
	public const string strafeR = "strafe right";
	public const string walkBack = "walk back";
	public const string hit = "hit";
	public const string fall = "fall";
	public const string standup = "rise";
	public const string shoot = "attack";
	public const string walk = "walk";
}
