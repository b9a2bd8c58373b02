using UnityEngine;

/*
 * This class controls the blood splash effect on the screen.
 * */

public class HudBlood : MonoBehaviour
{

	public GameObject _bloodUp;
	public GameObject _bloodDown;
	public GameObject _bloodRight;
	public GameObject _bloodLeft;
	public GameObject _bloodUpRight;
	public GameObject _bloodUpLeft;
	public GameObject _bloodDownLeft;
	public GameObject _bloodDownRight;
	public float _lifeTime = 1.0f;
	private GameObject[] _blood;
	private float[] _currentTime;
	private Camera _camera;

	void Awake ()
	{
		// Slots are indexed by (int)CombatEnums.Direction, in the same clockwise order used by the
		// effects controller.
		_blood = new GameObject[8];
		_currentTime = new float[8];

		//down
		_blood [4] = Object.Instantiate (_bloodDown) as GameObject;
		_blood [4].renderer.enabled = false;
		//up
		_blood [0] = Object.Instantiate (_bloodUp) as GameObject;
		_blood [0].renderer.enabled = false;
		//left
		_blood [6] = Object.Instantiate (_bloodLeft) as GameObject;
		_blood [6].renderer.enabled = false;
		//right
		_blood [2] = Object.Instantiate (_bloodRight) as GameObject;
		_blood [2].renderer.enabled = false;
		//downleft
		_blood [5] = Object.Instantiate (_bloodDownLeft) as GameObject;
		_blood [5].renderer.enabled = false;
		//downright
		_blood [3] = Object.Instantiate (_bloodDownRight) as GameObject;
		_blood [3].renderer.enabled = false;
		//upleft
		_blood [7] = Object.Instantiate (_bloodUpLeft) as GameObject;
		_blood [7].renderer.enabled = false;
		//upright
		_blood [1] = Object.Instantiate (_bloodUpRight) as GameObject;
		_blood [1].renderer.enabled = false;

		//Positioning according to the camera
		//The blood textures are positioned in the corners depending to the camera aspect
		_camera = gameObject.GetComponent<Camera> ();
		float cameraVerticalSize = _camera.orthographicSize;
		float cameraAspect = _camera.aspect;
		// The splashes are placed one unit past the camera along z.
		float zPos = _camera.transform.position.z + 1.0f;
		Vector3 eulerAngle = new Vector3 (0.0f,0.0f,0.0f);
		_blood [4].transform.position = new Vector3 (0.0f, -cameraVerticalSize, zPos);
		_blood [0].transform.position = new Vector3 (0.0f, cameraVerticalSize, zPos);
		// With orthographicSize 5 and aspect 16/9 the side edges sit at x = ±8.89; right-hand
		// directions go to the negative x edge and left-hand ones to the positive edge.
		_blood [2].transform.position = new Vector3 (-(cameraVerticalSize * cameraAspect), 0.0f, zPos);
		// Tilts the corner splashes along the screen diagonal: at aspect 16/9 this is atan2(1,
		// 1.78), about 29.4 degrees.
		eulerAngle.z = Mathf.Atan2 (1, cameraAspect) * 180 / Mathf.PI;
		_blood [3].transform.position = new Vector3 (-cameraVerticalSize * cameraAspect, -cameraVerticalSize, zPos);
		_blood[3].transform.Rotate (eulerAngle,Space.Self);
		eulerAngle.z = Mathf.Atan2(-1,cameraAspect)*180 / Mathf.PI;
		_blood[1].transform.position = new Vector3(-cameraVerticalSize * cameraAspect, cameraVerticalSize, zPos);
		_blood[1].transform.Rotate (eulerAngle,Space.Self);
		_blood[6].transform.position = new Vector3(cameraVerticalSize * cameraAspect, 0.0f, zPos);
		eulerAngle.z = Mathf.Atan2(-1,cameraAspect)*180 / Mathf.PI;
		_blood[5].transform.position = new Vector3(cameraVerticalSize * cameraAspect, -cameraVerticalSize, zPos);
		_blood[5].transform.Rotate (eulerAngle,Space.Self);
		eulerAngle.z = Mathf.Atan2(1,cameraAspect)*180 / Mathf.PI;
		_blood[7].transform.position = new Vector3(cameraVerticalSize * cameraAspect, cameraVerticalSize, zPos);
		_blood[7].transform.Rotate (eulerAngle,Space.Self);
	}

	//Controls the splash effect, depending to the enum CombatEnums Direction that comes as a parameter
	public void Splash (CombatEnums.Direction direction)
	{
		// Direction must be 0..7; splashing a direction that is already visible restarts its fade
		// from full.
		_blood [(int)direction].renderer.enabled = true;
		_currentTime [(int)direction] = 0.0f;
	}

	void Update ()
	{
		int numDirections = 8;
		
		Color color = new Color();
		color.r = 0.5f;
		color.g = 0.5f;
		color.b = 0.5f;
		color.a = 1.0f;

		//For each direction i check if its visible, if so, it fades his alpha and diables it if its totally transparent.
		//I wanted this to be done in each direction because each one can fade in fired at diferent times
		for (int dir = 0; dir<numDirections; dir++) {
			if(_blood[dir].renderer.enabled) {
				_currentTime[dir] += Time.deltaTime;
				// Linear fade: with a lifetime of 1, the alpha is 0.75 after 0.25 s.
				float alpha = 1.0f - _currentTime[dir] / _lifeTime;
				// Turning violence off hides any splash still showing on the next frame.
				if (alpha < 0.0f || !SettingsManager.Instance.ViolenceEnabled) {
					_blood [dir].renderer.enabled = false;
				} else {
					color.a = alpha;
					_blood [dir].renderer.material.SetColor("_Color",color);
				}
			}
		}
	}
	
}
