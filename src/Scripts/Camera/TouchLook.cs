/*
 * Turns this object by changing its local Euler angles as a single finger drags across the screen.
 * The change is scaled by a sensitivity for each axis and by frame time.
 */
using UnityEngine;

[AddComponentMenu ("Camera-Control/Touch Look")]
public class TouchLook : MonoBehaviour
{	
	public bool invertX;
	public bool invertY;
	
	public float sensitivityX = 5f;
	public float sensitivityY = 5f;

	Vector3 _oldPosition = Vector3.zero;

	void Start ()
	{
		
	}
	
	void Update () 
	{
		HandleTouch();
	}
	
	void HandleMouse ()
	{		
		if(Input.GetMouseButton(0))
		{
			if(_oldPosition != Vector3.zero)
			{
				var difference = (Input.mousePosition - _oldPosition);
				
				var deltaX = difference.x * sensitivityX * Time.deltaTime;
				deltaX = invertX ? deltaX : deltaX * -1;
				
				var deltaY = difference.y * sensitivityY * Time.deltaTime;
				deltaY = invertY ? deltaY : deltaY * -1;
				
				transform.localEulerAngles += new Vector3(deltaY, deltaX, 0);
			}				
		}
		
		if(Input.GetMouseButton(0))
		{
			_oldPosition = Input.mousePosition;
		}	
		else
		{
			_oldPosition = Vector3.zero;			
		}	
	}
	
	void HandleTouch ()
	{
		// Only the first touch is read, and only in its Moved phase, so a touch that has just
		// begun or is held still adds no rotation.
		if (Input.touches.Length > 0 && Input.touches[0].phase == TouchPhase.Moved)
		{
			var difference = Input.touches[0].deltaPosition;
			
			// For example, 10 pixels of drag with sensitivity 5 and a frame time of 0.02 gives 1
			// degree, which becomes -1 unless invertX is set.
			var deltaX = difference.x * sensitivityX * Time.deltaTime;
			deltaX = invertX ? deltaX : deltaX * -1;
			
			var deltaY = difference.y * sensitivityY * Time.deltaTime;
			deltaY = invertY ? deltaY : deltaY * -1;
			
			// Horizontal drag becomes yaw (Y) and vertical drag becomes pitch (X).
			transform.localEulerAngles += new Vector3(deltaY, deltaX, 0);
		}
	}
}
