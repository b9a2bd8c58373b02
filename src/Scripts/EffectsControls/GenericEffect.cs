/*
 * Plays a layered sprite effect built from copies of each child of a template object. The owner
 * calls Start with an angle and position, then Animate once per frame until Finished returns true.
 * Each frame the layers face Camera.main, are rolled by the angle, and have their UV animation
 * advanced by elapsed time. Once that time reaches the configured duration, the layers are hidden
 * and the timer resets, so the same instance can be started again.
 */
using UnityEngine;

public class GenericEffect
{
	private AnimationUV[] _animationUV;
	private Animation[] _animation;
	private Vector3[] _offset;
	private int _layerNumber;
	private float _animationTime;
	private float _angle;
	private bool _finished;
	private float _currentAnimationTime;
	private float _timeStamp;
	private Camera _camera;
	private GameObject[] _planeLayer;

	public float TimeStamp{
		get{ 
			return _timeStamp;
		}
		set{ 
			_timeStamp = value;
		}
	}

	public GenericEffect (float animationTime, GameObject effect)
	{
		_camera = Camera.main;
		_animationTime = animationTime;
		Transform effectTransform = effect.transform;
		// Each child becomes one layer. Start needs every layer to carry an AnimationUV component
		// and a renderer.
		_layerNumber = effectTransform.childCount;
		_planeLayer = new GameObject[_layerNumber];
		_animationUV = new AnimationUV[_layerNumber];
		_animation = new Animation[_layerNumber];
		_offset = new Vector3[_layerNumber];

		int i = 0;
		foreach (Transform child in effectTransform) {
			_planeLayer [i] = Object.Instantiate(child.gameObject) as GameObject;
			_planeLayer [i].renderer.enabled = false;
			_offset [i].x = 0.0f;
			_offset [i].y = 0.0f;
			// Layers stack toward the viewer: layer 0 sits at z 0, layer 2 at -0.02.
			_offset [i].z = (float)-i*0.01f;
			_animationUV [i] = _planeLayer [i].GetComponent<AnimationUV>();
			_animation[i] = _planeLayer[i].animation;

			//These are for animations with annotations and sprites, the animation component speed is set here
			if (_animation [i]) {
				foreach (AnimationState state in _animation[i]) {
					// This stretches each clip to the effect's duration; a 2 s clip with a 0.5 s
					// animationTime plays at speed 4.
					state.speed = state.length / _animationTime;
				}
			}
			i++;
		}

		// Starts out finished, so Animate does nothing until Start is called.
		_finished = true;
	}
		
	public void Hide ()
	{
		for (int i=0; i < _planeLayer.Length; i++) {
			_planeLayer [i].renderer.enabled = false;
		}
	}
	
	public void Start (float angle, Vector3 position)
	{
		// TimeStamp records when this run began, for the owner to read.
		_timeStamp = Time.time;
		_angle = angle;
		_finished = false;
		for (int i=0; i < _layerNumber; i++) {
			if (_animation [i]) {
				_animation [i].Play ();
			}
			_planeLayer [i].transform.position = position + _offset [i];
			_animationUV [i].Play (_animationTime);
		}

		Animate ();
		ShowAllLayers ();
	}
		
	public void Animate ()
	{
		if (!_finished) {
			// The frame on which the timer reaches the duration hides the layers and resets the
			// timer instead of drawing.
			if (_currentAnimationTime >= _animationTime) {
				_finished = true;
				_currentAnimationTime = 0;
				HideAllLayers ();
			} else {
				AnimateUVLayers ();
				AlignToCamera ();
				_currentAnimationTime += Time.deltaTime;
			}
		}
	}
	
	public void AnimateUVLayers ()
	{
		for (int i=0; i < _layerNumber; i++) {
			_animationUV [i].Animate (_currentAnimationTime);
		}
	}

	public void  AlignToCamera()
    {
        foreach (GameObject plane in _planeLayer)
        {
            Transform plTransform = plane.transform;
            // Points each plane along the camera's view with the camera's up, so it faces the
            // screen.
            plTransform.LookAt(plTransform.position + _camera.transform.rotation * Vector3.back, _camera.transform.rotation * Vector3.up);
			// Rolls about the plane's own z axis; an angle of 90 gives no roll.
			Vector3 planeEulerRotation = new Vector3 (0.0f,0.0f,_angle-90);
			plTransform.Rotate(planeEulerRotation,Space.Self);
        }
	}

   private void HideAllLayers ()
	{
		for (int i=0; i < _layerNumber; i++) {
			_planeLayer [i].renderer.enabled = false;
		}
	}

	private void ShowAllLayers ()
	{
		for (int i=0; i < _layerNumber; i++) {
			_planeLayer [i].renderer.enabled = true;
		}
	}
	

	public bool Finished ()
	{
		return _finished;
	}
	
	
}
