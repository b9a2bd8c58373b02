/*
 * Gives progress curves from 0 to 1 behind a shared Reset and Current interface: a fixed-step
 * ramp, and a velocity profile that speeds up, cruises and slows down over a distance of 1. Each
 * call to Current moves the progress forward, so callers call it once per frame.
 */
using UnityEngine;

public interface Interpolation
{
	void Reset();
    float Current ();
}

public class Linear : Interpolation
{
	private float _speed;
	
	private float _progress;

    public Linear(float speed)
    {
        _speed = speed;
    }

	public void Reset()
    {
        _progress = 0.0f;
    }

    /// <summary>
    /// Progress moves forward by _speed before it is read, so the first call after Reset returns
    /// _speed. Mathf.Lerp clamps, so a speed of 0.1 reaches 1 on the tenth call and stays there.
    /// </summary>
    public float Current()
    {
        return Mathf.Lerp(0.0f, 1.0f, _progress += _speed);
    }
}

public class EasyInOut : Interpolation
{    
	private float _currentValue = 0.0f;
	private float _totalTime = 0.0f;
	private float _elapsedTime = 0.0f;
	
	private float _t1 = 0.0f;
	private float _t2 = 0.0f; 
	private float _t3 = 0.0f; 
	
	private float _s1 = 0.0f;
	private float _s2 = 0.0f;
	private float _s3 = 0.0f;
	
	private float _maxVel = 0.0f;
	private float _acceleration = 0.0f;
	private float _deceleration = 0.0f;
	
	public EasyInOut(float maxVel, float acceleration, float deceleration)
	{
		Setup(maxVel, acceleration, deceleration);
	}
	
	public void Reset()
	{
		Setup(_maxVel, _acceleration, _deceleration);
	}
	
	/// <summary>
	/// Splits a unit distance into speed-up, cruise and slow-down phases; all three parameters are
	/// used as divisors, so they must be nonzero. For example, maxVel 1 with acceleration and
	/// deceleration 2 gives t1 = t3 = 0.5, s1 = s3 = 0.25, s2 = 0.5, t2 = 0.5 and a total of 1.5
	/// seconds.
	/// </summary>
	public void Setup(float maxVel, float acceleration, float deceleration)
	{
		_maxVel = maxVel;
		_acceleration = acceleration;
		_deceleration = deceleration;		
		
		_t1 = _maxVel/_acceleration;
		
		_s1 = _acceleration * _t1 * _t1/2.0f;
		
		_t3 = _maxVel/_deceleration;
		_s3 = _maxVel * _t3 - _deceleration * _t3 * _t3/2.0f;
		
		_s2 = 1.0f - _s3 - _s1;
		_t2 = _s2/_maxVel;
		
		_totalTime = _t1 + _t2 + _t3;
		_elapsedTime = 0.0f;
		
		_currentValue = 0.0f;
	}
	
	/// <summary>
	/// The position is computed for the time before this frame's deltaTime is added, so the first
	/// call returns 0; after _totalTime it returns exactly 1.
	/// </summary>
	public float Current()
	{	
		if(_elapsedTime < _totalTime)
		{
			float curPos = 0.0f;
			float t = 0.0f;
			if(_elapsedTime < _t1)
			{	
				t = _elapsedTime;
				curPos = _acceleration * t * t /2.0f;
			}
			else if(_elapsedTime < _t1 + _t2)
			{	
				t = _elapsedTime - _t1;
				curPos = _s1 + _maxVel * t;
			}
			else
			{	
				t = _elapsedTime - _t1 - _t2;
				curPos = _s1 + _s2 + _maxVel * t - _deceleration * t * t/2.0f;
			}
	
			_elapsedTime += Time.deltaTime;
			
			_currentValue = curPos;

        }
		else
		{
			_currentValue = 1.0f;
		}
	
		return _currentValue;
	}
}
