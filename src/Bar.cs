/*
 * Draws a value as a GUITexture bar whose pixel width is the current-to-total fraction of the
 * bar's starting width. A trailing bar eases toward it, and an optional text label shows the
 * value. Awake records the full width and starts at 100 of 100. Add, Decrease and Set clamp to
 * between 0 and the total. Setup changes the values and label but does not resize the bar.
 */
using UnityEngine;

public class Bar : MonoBehaviour
{
	public GUITexture _bar;
	public GUITexture _barPost;
	public GUITexture _barBG;
	public GUIText _showCurrentValue;
	public Color _numberColor;

	private float _width;
	private float _current;
	private float _total;
	
	private bool _updateNumberValue;

	public void Awake()
	{
		// Full width is read once, so the bar texture must start at full size in the scene.
		_width = _bar.pixelInset.width;

		if( _showCurrentValue )
		{
			_updateNumberValue = true;
		}
		else
		{
			_updateNumberValue = false;
		}

		// This fill happens only if the texture was set up at full width, since Setup itself never
		// resizes.
		Setup(100.0f, 100.0f);
	}
	
	public void Setup( float current, float total)
	{
		_current = current;
		_total = total;

		if( _updateNumberValue )
		{
			_showCurrentValue.text = "" + Mathf.Ceil( _current );
		}
	}
	
	public void Add( float amount)
	{
		_current += amount;
		_current = Mathf.Min( _current, _total );
		
		_bar.pixelInset = ChangeWidth( _bar.pixelInset, (_current / _total) * _width);

		if( _updateNumberValue )
		{
			_showCurrentValue.text = "" + Mathf.Ceil( _current );
		}
	}
	
	public void Decrease( float amount )
	{
		_current -= amount;
		_current = Mathf.Max( _current, 0.0f );
		
		_bar.pixelInset = ChangeWidth( _bar.pixelInset, (_current / _total) * _width);

		if( _updateNumberValue )
		{
			_showCurrentValue.text = "" + Mathf.Ceil( _current );
		}
	}
	
	public void Set( float val )
	{	
		_current = Mathf.Min( val, _total );
		_current = Mathf.Max( _current, 0.0f );
		
		_bar.pixelInset = ChangeWidth( _bar.pixelInset, (_current / _total) * _width);
		
		if( _updateNumberValue )
		{
			// The label shows the unclamped argument. Example: Set(120) with a total of 100 draws
			// a full bar labelled 120.
			_showCurrentValue.text = "" + Mathf.Ceil( val );
		}
	}

	public void Update()
	{
		// Each frame the trailing bar closes deltaTime times 1.8 of the gap; at 60 fps that is
		// about 3 percent per frame.
		_barPost.pixelInset = ChangeWidth( _barPost.pixelInset, Mathf.Lerp( _barPost.pixelInset.width, _bar.pixelInset.width, Time.deltaTime * 1.8f ));

		var barPostScale = _barPost.pixelInset.width / _width;
		var barScale = _bar.pixelInset.width / _width;

		// Snaps once the trailing bar is within 0.5 percent of the full width. It also snaps when
		// the trailing bar is narrower, so growth shows instantly and only shrinking animates.
		if( barPostScale - barScale <= 0.005f )
		{
			_barPost.pixelInset = ChangeWidth( _barPost.pixelInset, _bar.pixelInset.width );
		}
	}
	private Rect ChangeWidth( Rect original, float widthValue )
	{
		Rect returnValue = original;
		returnValue.width = widthValue;
		return returnValue;
	}
}
