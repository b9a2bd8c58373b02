// Stand-in for the sprite-based UI toolkit (EZ GUI style): EZScreenPlacement, which keeps an object at a place relative to the screen; there is no screen layout headless.
using UnityEngine;

public class EZScreenPlacement : MonoBehaviour
{
	// Puts the object at its place on the screen: the objects stay where the scene put them.
	public void PositionOnScreen()
	{
	}
}
