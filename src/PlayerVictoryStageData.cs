/*
 * Serializable settings for the victory sequence: three camera transforms, camera motion values, a
 * slow-down factor and time, light rotation and several timings, each exposed through a read-only
 * property.
 */
using UnityEngine;

[System.Serializable]
public class PlayerVictoryStageData 
{
	public CameraTransform _victoryFromCamera;
	public CameraTransform _victoryToCamera;
	public CameraTransform _victoryLevelUpCamera;
	public float _cameraMaxVelocity = 0.2f;
	public float _cameraAcceleration = 0.1f;
	public float _cameraDeceleration = 0.1f;
	public float _slowDownFactor = 0.4f;
	public float _slowDownTime = 0.25f;
	/// <summary>
	/// Field initializers give only the defaults for new instances; values saved by Unity's
	/// serializer replace them.
	/// </summary>
	public float _holdCameraTime = 5.5f;
	public float _showVictoryWindowTime = 8.5f;
	public float _combatEndTime = 3f;
	public float _delayPlayVictorySFX = 10f;

	public Vector3 _lightRotation = Vector3.zero;


	#region
	public CameraTransform VictoryFromCamera
	{
		get{return _victoryFromCamera;}
	}
	public CameraTransform VictoryToCamera
	{
		get{return _victoryToCamera;}
	}
	public CameraTransform VictoryLevelUpCamera
	{
		get{return _victoryLevelUpCamera;}
	}
	/// <summary>
	/// Builds a new EasyInOut from max velocity, acceleration and deceleration on every read, so
	/// the current field values are used each time.
	/// </summary>
	public EasyInOut CamSpeed
	{
		get{ return new EasyInOut(_cameraMaxVelocity,_cameraAcceleration,_cameraDeceleration); }
	}
	public float SlowDownFactor
	{
		get{ return _slowDownFactor; }
	}
	public float SlowDownTime
	{
		get{ return _slowDownTime; }
	}
	public float HoldCameraTime
	{
		get{ return _holdCameraTime; }
	}
	public float ShowVictoryWindowTime
	{
		get{ return _showVictoryWindowTime; }
	}
	public float CombatEndTime
	{
		get{ return _combatEndTime; }
	}
	public float DelayPlayVictorySFX
	{
		get{ return _delayPlayVictorySFX; }
	}
	public Vector3 LightRotation
	{
		get{return _lightRotation;}
	}
	#endregion

}
