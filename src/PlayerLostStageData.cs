/*
 * Serializable settings for the player-lost sequence: a camera transform, camera motion values,
 * light rotation and several timings, each exposed through a read-only property.
 */
using UnityEngine;

[System.Serializable]
public class PlayerLostStageData 
{
	public CameraTransform _lostCamera;
	public float _cameraMaxVelocity = 0.4f;
	public float _cameraAcceleration = 0.2f;
	public float _cameraDeceleration = 0.2f;
	public float _holdCameraTime = 2f;
	public float _playDefeatSfxTime = 1.5f;
	public float _showSecondChanceWindowTime = 3.5f;
	public float _combatEndTime = 0.5f;

	public Vector3 _lightRotation = Vector3.zero;

	#region
	public CameraTransform LostCamera
	{
		get{return _lostCamera;}
	}
	/// <summary>
	/// Builds a new EasyInOut from max velocity, acceleration and deceleration on every read, so
	/// the current field values are used each time.
	/// </summary>
	public EasyInOut CamSpeed
	{
		get{ return new EasyInOut(_cameraMaxVelocity,_cameraAcceleration,_cameraDeceleration); }
	}
	public float HoldCameraTime
	{
		get{return _holdCameraTime;}
	}
	public float PlayDefeatSfxTime
	{
		get{return _playDefeatSfxTime;}
	}
	public float ShowSecondChanceWindow
	{
		get{return _showSecondChanceWindowTime;}
	}
	public float CombatEndTime
	{
		get{return _combatEndTime;}
	}
	public Vector3 LightRotation
	{
		get{return _lightRotation;}
	}
	#endregion
}
