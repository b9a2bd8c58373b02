// Stand-in for the sprite-based UI toolkit (EZ GUI style): EZTransition, the animations a panel plays to come in or go; only their timing is kept.
using System;

[Serializable]
public class EZTransition
{
	// seconds of a transition that has no animations
	internal const float DefaultDuration = 0.25f;

	public EZAnimation.ANIM_TYPE[] animationTypes = new EZAnimation.ANIM_TYPE[] { EZAnimation.ANIM_TYPE.Translate };
	public AnimParams[] animParams = new AnimParams[] { new AnimParams() };

	// the time until the last animation ends
	internal float GetDuration()
	{
		if (animParams == null || animParams.Length == 0)
		{
			return DefaultDuration;
		}
		float end = 0f;
		foreach (AnimParams p in animParams)
		{
			if (p != null)
			{
				end = Math.Max(end, Math.Max(0f, p.delay) + Math.Max(0f, p.duration));
			}
		}
		return end;
	}
}
