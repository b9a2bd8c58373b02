/*
 * Makes a sprite or text label pulse by sweeping its alpha between a minimum and full opacity.
 * Awake caches whichever of the three renderer components exist and seeds the working color from
 * the first one found. Update then moves the alpha every frame and writes the color to each cached
 * component.
 */
using UnityEngine;

public class PulseAnimation : MonoBehaviour
{
	public float _minAlpha;
	private SpriteText _label;
	private PackedSprite _packedSprite;
	private SimpleSprite _simpleSprite;
	public float _speed = 1f;
	
	private Color _curColor;
	/// <summary>
	/// False while fading out and true while fading in, so it starts by fading out.
	/// </summary>
	private bool _fadeState;
	
	// Use this for initialization
	void Awake () 
	{
		//Component opt
		_label = GetComponent<SpriteText>();
		_packedSprite = GetComponent<PackedSprite>();
		_simpleSprite = GetComponent<SimpleSprite>();
		
		//Fill Color
		if(_label != null)
		{
			_curColor = _label.Color;
		}
		else if(_packedSprite != null)
		{
			_curColor = _packedSprite.Color;
		}
		else if(_simpleSprite != null)
		{
			_curColor = _simpleSprite.Color;
		}
		else
		{
			Debug.LogError("PulseAnimation: There is no SpriteText/PackedSprite/SimpleSprite attached to GameObject " + gameObject.name + "!");
		}
	}
	
	// Update is called once per frame
	void Update ()
	{
		//Change Alpha
		if(!_fadeState)
		{
			// Alpha can step past _minAlpha before turning. For example, with speed 1, 0.1 s
			// frames and _minAlpha 0.35, it falls from 1.0 to 0.3 and then rises.
			_curColor.a -= _speed * Time.deltaTime;
			if(_curColor.a <= _minAlpha)
			{
				_fadeState = true;
			}
		}
		else
		{
			_curColor.a += _speed * Time.deltaTime;
			if(_curColor.a >= 1.0f)
			{
				_fadeState = false;
			}
		}
		
		//Fill Color
		if(_label != null)
		{
			_label.Color = _curColor;
		}
		if(_packedSprite != null)
		{
			_packedSprite.Color = _curColor;
		}
		if(_simpleSprite != null)
		{
			_simpleSprite.Color = _curColor;
		}
	}
}
