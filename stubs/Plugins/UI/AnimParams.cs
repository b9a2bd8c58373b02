// Stand-in for the sprite-based UI toolkit (EZ GUI style): AnimParams, the settings of one animation of a transition; its delay and duration time the transition.
using System;
using UnityEngine;

[Serializable]
public class AnimParams
{
	public EZAnimation.ANIM_MODE mode = EZAnimation.ANIM_MODE.FromTo;

	// seconds before the animation starts
	public float delay;

	// seconds the animation lasts
	public float duration = EZTransition.DefaultDuration;

	// start and end values (positions for the translations)
	public Vector3 vec;
	public Vector3 vec2;
}
