/*
 * Holds the timing and camera endpoints for a staged camera move, plus a light rotation. CamSpeed
 * builds a new EasyInOut from the three speed fields each time it is read.
 */
using UnityEngine;

public class EnemyCameraAndLightData : ScriptableObject 
{
	public float HoldCameraTime = 0;
	public float CameraMaxVelocity;
	public float CameraAcceleration;
	public float CameraDeceleration;
	public CameraTransform StageCameraFrom = null;
	public CameraTransform StageCameraTo = null;
	public Vector3 LightRotation = Vector3.zero;

	public EasyInOut CamSpeed
	{
		get
		{
			return new EasyInOut(CameraMaxVelocity, CameraAcceleration, CameraDeceleration);
		}
	}
    
}
