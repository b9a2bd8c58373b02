using UnityEngine;

public class ScreenBarResizer : MonoBehaviour {

    //lower and upper the vertical bars, adapting to the correct aspect ratios
    //works for 4:3 and 16:9 aspect ratios 

	public GameObject[] _resizeElements; // sprite with the bar
	public GameObject _rightAnchor;
	public GameObject _leftAnchor;

	public bool _isXAxis;

	bool _repositioned;

	/// <summary>
	/// Places the EZScreenPlacement children first, so the anchors are at their screen positions
	/// before the distance is measured.
	/// </summary>
	public void Start () 
	{
	
		EZScreenPlacement[] placements = gameObject.GetComponentsInChildren<EZScreenPlacement>();
		foreach(EZScreenPlacement p in placements)
			p.PositionOnScreen();
		
		Reposition();
	}
	
	/// <summary>
	/// Measures again on the first frame only; later anchor movement is not followed.
	/// </summary>
	public void Update()
	{
		if(_repositioned)
			return;

		Reposition();
		_repositioned = true;
	}
	
	private void Reposition()
	{
		float widthOrHeightDiff;
		
		// calculate bar size: distance between resizing anchors and move
		if(_isXAxis)
			widthOrHeightDiff = _rightAnchor.transform.position.x - _leftAnchor.transform.position.x;
		else
			widthOrHeightDiff = _rightAnchor.transform.position.y - _leftAnchor.transform.position.y;
		
		// Absolute value, so it does not matter which anchor is on which side.
		if(widthOrHeightDiff < 0)
			widthOrHeightDiff *= -1f;
		
		// set horizontal scale for both game objects
		foreach(GameObject obj in _resizeElements)
		{
			SpriteRoot s = obj.GetComponent<SpriteRoot>();
			
			// note: for EZ gui, all is scaled from the middle
			Vector3 pos = obj.transform.position;
			
			if(_isXAxis)
			{
				s.SetSize(widthOrHeightDiff, s.height);
				// Sprites scale from their middle, so centre them between the anchors; anchors at
				// -2 and 6 give size 8 centred at 2.
				pos.x  = (_rightAnchor.transform.position.x + _leftAnchor.transform.position.x) / 2f;
			}
			else
			{
				s.SetSize(s.width, widthOrHeightDiff);
				pos.y  = (_rightAnchor.transform.position.y + _leftAnchor.transform.position.y) / 2f;
			}
			
			obj.transform.position = pos;
		}
	}
}
