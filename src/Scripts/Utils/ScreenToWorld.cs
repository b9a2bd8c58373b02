using UnityEngine;

public class ScreenToWorld : MonoBehaviour 
{
	/// <summary>
	/// The meshs array.
	/// </summary>
	public GameObject[] _meshs;
	/// <summary>
	/// The _ray variable to be used by the raycast.
	/// </summary>
	private Ray _ray;
	/// <summary>
	/// The hit structure containing the info of what gets clicked.
	/// </summary>
	private RaycastHit _hit;
	/// <summary>
	/// The state of the _ray.
	/// </summary>
	private bool _rayShooted;
	
	/// <summary>
	/// Function called on start.
	/// </summary>
	void Start () 
	{
	}
	
	/// <summary>
	/// Function called once per frame. Shoot a ray to detect what mesh is on top of the touch.
	/// </summary>
	void Update () 
	{
#if UNITY_IPHONE || UNITY_ANDROID
		
		if(Input.touchCount > 0)
		{	
			_ray = Camera.main.ViewportPointToRay(new Vector3(Input.GetTouch(0).position.x / Screen.width, Input.GetTouch(0).position.y / Screen.height, 0));
            Physics.Raycast(_ray, out _hit, 1000);
			_rayShooted = true;
		}
		
		//If it's not iOS or Android don't do nothing. If it's the editor no touches will be available so we run this in a build
#endif
	}
	
	/// <summary>
	/// Debug function to view the line return by the _ray and the touched point.
	/// </summary>
	void OnDrawGizmos()
	{
		if(_rayShooted && Camera.main != null)
		{
			Gizmos.color = new Color(1.0f, 0.0f, 0.0f, 1.0f);
			Gizmos.DrawLine(Camera.main.transform.position, _hit.point);
			Gizmos.DrawCube(_hit.point, Vector3.one);
		}
	}
}
