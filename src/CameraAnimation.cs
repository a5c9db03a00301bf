using System.Collections;
using UnityEngine;

public class CameraAnimation
{
	public string animationName;
	public bool playReverse;

	protected float playSpeed;

	public CameraAnimation(string animName, bool reverse)
	{
		animationName = animName;
		playReverse = reverse;
		playSpeed = 0;
	}

	public void Play(Animation anim)
	{
		// Reads the clip speed only once, as a magnitude, because Play (and the clip's reverse
		// twin) overwrite it with its negation when reversing.
		if (playSpeed == 0)
			playSpeed = Mathf.Abs(anim[animationName].speed);

		var start = Mathf.Clamp(anim[animationName].normalizedTime, 0f, 1f);

		anim.Play(animationName, PlayMode.StopAll);

		if (playReverse)
		{
			// A clamped time of zero counts as not started, so reverse begins at the end.
			// Otherwise the clip resumes from its current point.
			anim[animationName].normalizedTime = start == 0 ? 1 : start;
			anim[animationName].speed = -playSpeed;
		}
		else
		{
			anim[animationName].normalizedTime = start == 0 ? 0 : start;
			anim[animationName].speed = playSpeed;
		}
	}

	public IEnumerator PlayAndWait(Animation anim)
	{
		Play(anim);

		if (playReverse)
		{
			while (anim[animationName].normalizedTime > 0)
				yield return null;
		}
		else
		{
			while (anim[animationName].normalizedTime < 1)
				yield return null;
		}
	}
} 
