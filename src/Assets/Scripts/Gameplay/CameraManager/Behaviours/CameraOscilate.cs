/*
 * Adds a decaying vertical sine wobble to the camera eye: Shake records the start time, and each
 * Update offsets Eye.y until the attenuation time has passed.
 */
using UnityEngine;

[System.Serializable]
public class CameraOscilate : CameraShake {

	public float _maxDistance;
	public float _frequency;
	public float _attenuation;

	private float _oscilationStartTime = 0.0f;
	private bool _active = false;

	public override void Shake()
	{
		_oscilationStartTime = Time.time;
		_active = true;
	}

	public override void Update(CameraTransform localTransform, CameraTransform globalTransform)
	{
		if (_active)
		{
			float delta = Time.time - _oscilationStartTime;
			float y = 0.0f;

			if (delta >= _attenuation) {
				_active = false;
			}
			else {
				// Amplitude falls linearly to zero at _attenuation; e.g. max 1, attenuation 2 and
				// delta 1 give 0.5 * sin(frequency).
				y = _maxDistance * (1 - (delta / _attenuation)) * Mathf.Sin(_frequency * delta);
			}

			Vector3 new_eye = localTransform.Eye;
			new_eye.y += y;
			localTransform.Eye = new_eye;
		}
	}

	public override void StopBehaviour()
	{
		_active = false;
	}
}
