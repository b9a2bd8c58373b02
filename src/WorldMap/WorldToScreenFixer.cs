/*
 * Keeps this object over a fixed world point. While _autoSetScreenPosition is on and a main camera
 * exists, the point is projected to the screen through the main camera, then back through
 * _uiCamera, and written as the local position.
 */
using UnityEngine;

public class WorldToScreenFixer : MonoBehaviour {
	
	public Vector3 _worldPosition;
	private Transform _transform;
	
	public bool _autoSetScreenPosition = false;
	
	public Camera _uiCamera;
	private Transform _uiCameraTransform;
	
	
	private void Start() {
		_transform = gameObject.transform;
		_uiCameraTransform = _uiCamera.transform;
	}
	
	private void Update() {
		if(_autoSetScreenPosition && Camera.main != null) {
			Vector3 pos = Camera.main.WorldToScreenPoint(_worldPosition);
			Vector3 to = _uiCamera.ScreenToWorldPoint(pos);
			// The UI camera's y is subtracted and z is forced to 0 before the result is written.
			to = new Vector3(to.x, to.y - _uiCameraTransform.position.y, 0);
			_transform.localPosition = to;
		}
	}
}
