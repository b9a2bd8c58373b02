// Stand-in for the sprite-based UI toolkit (EZ GUI style): AutoSpriteBase, a sprite with named animations; it keeps which one plays and at which frame.
using System;
using UnityEngine;

public abstract class AutoSpriteBase : SpriteBase
{
	// the sprite's animations; an animation's index is also the state it shows
	public UVAnimation[] animations = new UVAnimation[0];

	[NonSerialized]
	private int _curAnimIndex = -1;

	[NonSerialized]
	private int _curFrame;

	// Plays an animation from its start.
	public void PlayAnim(int index)
	{
		if (animations == null || index < 0 || index >= animations.Length)
		{
			Debug.LogWarning("Sprite " + name + " has no animation " + index);
			return;
		}
		_curAnimIndex = index;
		_curFrame = 0;
	}

	public void PlayAnim(string name)
	{
		int index = IndexOfAnim(name);
		if (index < 0)
		{
			Debug.LogWarning("Sprite " + this.name + " has no animation \"" + name + "\"");
			return;
		}
		PlayAnim(index);
	}

	// Plays an animation unless it is already the one playing.
	public void DoAnim(int index)
	{
		if (index != _curAnimIndex)
		{
			PlayAnim(index);
		}
	}

	public void DoAnim(string name)
	{
		int index = IndexOfAnim(name);
		if (index < 0 || index != _curAnimIndex)
		{
			PlayAnim(name);
		}
	}

	// Shows the state of that index (its animation).
	public void SetState(int index)
	{
		PlayAnim(index);
	}

	// Shows a frame of the current animation.
	public void SetCurFrame(int index)
	{
		_curFrame = Math.Max(0, index);
	}

	// The animation playing (null before any plays).
	public UVAnimation GetCurAnim()
	{
		if (animations == null || _curAnimIndex < 0 || _curAnimIndex >= animations.Length)
		{
			return null;
		}
		return animations[_curAnimIndex];
	}

	public UVAnimation GetAnim(string name)
	{
		int index = IndexOfAnim(name);
		return index < 0 ? null : animations[index];
	}

	private int IndexOfAnim(string name)
	{
		if (animations == null)
		{
			return -1;
		}
		for (int i = 0; i < animations.Length; i++)
		{
			if (animations[i] != null && animations[i].name == name)
			{
				return i;
			}
		}
		return -1;
	}
}
