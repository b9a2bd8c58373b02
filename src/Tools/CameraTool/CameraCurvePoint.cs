/*
 * A ScriptableObject that holds one world position, with helpers to copy it and to compare two
 * points with a tolerance.
 */
using UnityEngine;

public class CameraCurvePoint : ScriptableObject {

	[HideInInspector]
	public Vector3 _position;

	public Vector3 Position{
		get { return _position; }
		set { _position = value; }
	}

	public CameraCurvePoint(){
		Position = Vector3.zero;
	}

	public void Init(Transform transform){
		Position = transform.position;
	}

	public void Reset(){
		Position = Vector3.zero;
	}
	
	public static CameraCurvePoint Create(Transform transform){
		CameraCurvePoint cameraCurveSetting = new CameraCurvePoint();
		cameraCurveSetting.Init(transform);
		return cameraCurveSetting;
	}

	/// <summary>
	/// CreateInstance gives a separate object, so later edits to the copy leave this one unchanged.
	/// </summary>
	public CameraCurvePoint Clone(){
		CameraCurvePoint config = ScriptableObject.CreateInstance<CameraCurvePoint>();
		
		config.Position = Position;

		return config;
	}

	/// <summary>
	/// Each axis must differ by less than 0.0001; b must not be null.
	/// </summary>
	public bool Approximately(CameraCurvePoint b){
		float epsilon = 0.0001f;
		
		return 	Mathf.Abs(Position.x - b.Position.x) < epsilon &&
			Mathf.Abs(Position.y - b.Position.y) < epsilon &&
			Mathf.Abs(Position.z - b.Position.z) < epsilon;
	}
}
