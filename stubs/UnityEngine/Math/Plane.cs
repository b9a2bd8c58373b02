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

		public Plane(Vector3 inNormal, Vector3 inPoint)
		{
			_normal = inNormal.normalized;
			_distance = -Vector3.Dot(_normal, inPoint);
		}

		public Plane(Vector3 a, Vector3 b, Vector3 c)
		{
			_normal = Vector3.Cross(b - a, c - a).normalized;
			_distance = -Vector3.Dot(_normal, a);
		}

		public Vector3 normal
		{
			get { return _normal; }
			set { _normal = value; }
		}

		public float distance
		{
			get { return _distance; }
			set { _distance = value; }
		}

		public void SetNormalAndPosition(Vector3 inNormal, Vector3 inPoint)
		{
			this = new Plane(inNormal, inPoint);
		}

		public void Set3Points(Vector3 a, Vector3 b, Vector3 c)
		{
			this = new Plane(a, b, c);
		}

		// Signed distance: positive on the side the normal points to.
		public float GetDistanceToPoint(Vector3 inPt)
		{
			return Vector3.Dot(_normal, inPt) + _distance;
		}

		public bool GetSide(Vector3 inPt)
		{
			return GetDistanceToPoint(inPt) > 0f;
		}

		public bool SameSide(Vector3 inPt0, Vector3 inPt1)
		{
			return GetSide(inPt0) == GetSide(inPt1);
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
