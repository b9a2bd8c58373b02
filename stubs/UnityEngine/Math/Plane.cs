// Stand-in for the Unity engine: Plane (headless, for the game's own code).

namespace UnityEngine
{
	// The plane of points p with Dot(normal, p) + distance == 0 (normal of unit length).
	public struct Plane
	{
		private Vector3 _normal;
		private float _distance;

		public Plane(Vector3 inNormal, float d)
		{
			_normal = inNormal.normalized;
			_distance = d;
		}

		// enter: distance along the ray to the plane. False when the ray is parallel (enter 0)
		// or points away from the plane (enter then negative, the distance backwards).
		public bool Raycast(Ray ray, out float enter)
		{
			float along = Vector3.Dot(ray.direction, _normal);
			float toPlane = -Vector3.Dot(ray.origin, _normal) - _distance;
			if (Mathf.Approximately(along, 0f))
			{
				enter = 0f;
				return false;
			}
			enter = toPlane / along;
			return enter > 0f;
		}
	}
}
