// Stand-in for the sprite-based UI toolkit (EZ GUI style): UVAnimation, one named animation of a sprite (its frames are not drawn).
using System;

[Serializable]
public class UVAnimation
{
	public string name = "";
}
