// Stand-in for the sprite-based UI toolkit (EZ GUI style): UIProgressBar, a bar filled to its value (0..1), with sprites layered over its filled and empty parts.
using UnityEngine;

public class UIProgressBar : AutoSpriteControlBase
{
	// sprites drawn over the filled part and over the empty part
	public SpriteRoot[] filledLayers = new SpriteRoot[0];
	public SpriteRoot[] emptyLayers = new SpriteRoot[0];

	[SerializeField]
	private float _value;

	public float Value
	{
		get { return _value; }
		set { _value = Mathf.Clamp01(value); }
	}

	internal override float FilledFraction()
	{
		return _value;
	}

	// A bar shows a value; it is not pressed.
	internal override bool TakesInput()
	{
		return false;
	}
}
