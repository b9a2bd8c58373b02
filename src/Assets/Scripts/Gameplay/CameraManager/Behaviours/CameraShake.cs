/*
 * Base for shake effects: Shake starts one, then Update drives it each frame.
 */
using UnityEngine;

public abstract class CameraShake : ICameraBehaviour {

	public abstract void Shake();

	public abstract void Update (CameraTransform localTransform, CameraTransform globalTransform);

	public abstract void StopBehaviour ();
}
