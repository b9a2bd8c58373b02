// Stand-in for the sprite-based UI toolkit (EZ GUI style): IUIObject, anything of the toolkit that a touch can reach and that carries user data.
using UnityEngine;

public interface IUIObject
{
	object Data { get; set; }

	GameObject gameObject { get; }
}
