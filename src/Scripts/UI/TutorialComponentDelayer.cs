/*
 * Hides every object under this one that carries an Animation or PulseAnimation when the scene
 * starts. After _timeToDelay seconds it reactivates them all once, playing each Animation and
 * switching each pulse object back on.
 */
using UnityEngine;
using System.Collections;

public class TutorialComponentDelayer : MonoBehaviour 
{
	public float _timeToDelay = 0.5f;
	private float _currentTime;
	
	private bool _played = false;
	
	private System.Collections.ArrayList _animations;
	private System.Collections.ArrayList _pulseComponents;
	
	// Use this for initialization
	void Start () 
	{	
		_animations = new System.Collections.ArrayList();
		_pulseComponents = new System.Collections.ArrayList();
		
		Transform[] childComponents = gameObject.GetComponentsInChildren<Transform>();
		foreach(Transform child in childComponents)
		{
			Animation animation = child.gameObject.GetComponent<Animation>();
			if(animation != null)
			{
				animation.gameObject.active = false;
				_animations.Add(animation);
			}
			
			PulseAnimation pulse = child.gameObject.GetComponent<PulseAnimation>();
			if(pulse != null)
			{
				pulse.gameObject.active = false;
				_pulseComponents.Add(pulse);
			}
		}
		
		_currentTime = _timeToDelay;
	}
	
	private void PlayAllComponents ()
	{
		for(int i = 0; i < _animations.Count; i++)
		{
			Animation animation = (Animation)_animations[i];
			animation.gameObject.active = true;
			animation.Play();
		}
		
		for(int i = 0; i < _pulseComponents.Count; i++)
		{
			PulseAnimation pulse = (PulseAnimation)_pulseComponents[i];
			pulse.gameObject.active = true;
		}
	}
	
	// Update is called once per frame
	void Update () 
	{
		if(!_played)
		{
			// With 0.5 s the components appear on the first frame where the subtracted frame times
			// reach half a second; _played then stops the countdown and any replay.
			_currentTime -= Time.deltaTime;
			if(_currentTime <= 0)
			{
				PlayAllComponents();
				_played = true;
			}
		}
	}
}
