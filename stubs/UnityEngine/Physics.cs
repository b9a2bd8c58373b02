// Stand-in for the Unity engine: colliders and Physics raycasts against their boxes (no simulation).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public struct RaycastHit
	{
		internal Collider _collider;
		internal Vector3 _point;
		internal Vector3 _normal;
		internal float _distance;

		public Collider collider { get { return _collider; } }
		public Vector3 point { get { return _point; } set { _point = value; } }
		public float distance { get { return _distance; } set { _distance = value; } }
	}

	public class Collider : Component
	{
		[SerializeField] bool m_Enabled = true;
		[SerializeField] bool m_IsTrigger;

		public bool enabled { get { return m_Enabled; } set { m_Enabled = value; } }

		// The world-space box around the collider.
		public virtual Bounds bounds { get { return new Bounds(transform.position, Vector3.zero); } }

		// Where the ray first enters the collider within maxDistance (a ray starting inside doesn't hit it).
		internal virtual bool Intersect(Ray ray, float maxDistance, out RaycastHit hit)
		{
			hit = new RaycastHit();
			return false;
		}
	}

	public class BoxCollider : Collider
	{
		[SerializeField] Vector3 m_Center = Vector3.zero;
		[SerializeField] Vector3 m_Size = Vector3.one;

		public Vector3 center { get { return m_Center; } set { m_Center = value; } }
		public Vector3 size { get { return m_Size; } set { m_Size = value; } }

		// The box's eight corners through the transform, boxed along the world axes.
		public override Bounds bounds
		{
			get
			{
				Transform t = transform;
				Vector3 h = m_Size * 0.5f;
				Bounds b = new Bounds(t.TransformPoint(m_Center), Vector3.zero);
				for (int i = 0; i < 8; i++)
				{
					Vector3 corner = m_Center + new Vector3((i & 1) == 0 ? -h.x : h.x, (i & 2) == 0 ? -h.y : h.y, (i & 4) == 0 ? -h.z : h.z);
					b.Encapsulate(t.TransformPoint(corner));
				}
				return b;
			}
		}

		// The ray is taken into the box's own space (rotation and scale of the transform) and cut by its slabs.
		internal override bool Intersect(Ray ray, float maxDistance, out RaycastHit hit)
		{
			hit = new RaycastHit();
			Transform t = transform;
			Vector3 scale = t.lossyScale;
			Quaternion inv = Quaternion.Inverse(t.rotation);
			Vector3 o = inv * (ray.origin - t.position);
			Vector3 d = inv * ray.direction;
			Vector3 lo = Vector3.Scale(m_Center - m_Size * 0.5f, scale);
			Vector3 hi = Vector3.Scale(m_Center + m_Size * 0.5f, scale);
			double tNear = double.NegativeInfinity, tFar = double.PositiveInfinity;
			int axisNear = -1;
			float signNear = 0f;
			for (int axis = 0; axis < 3; axis++)
			{
				float min = Math.Min(lo[axis], hi[axis]), max = Math.Max(lo[axis], hi[axis]);
				if (Math.Abs(d[axis]) < 1e-9f)
				{
					if (o[axis] < min || o[axis] > max)
						return false;
					continue;
				}
				double t1 = (min - o[axis]) / (double)d[axis];
				double t2 = (max - o[axis]) / (double)d[axis];
				float sign = -1f;
				if (t1 > t2)
				{
					double swap = t1;
					t1 = t2;
					t2 = swap;
					sign = 1f;
				}
				if (t1 > tNear)
				{
					tNear = t1;
					axisNear = axis;
					signNear = sign;
				}
				tFar = Math.Min(tFar, t2);
			}
			if (axisNear < 0 || tNear > tFar || tNear < 0.0 || tNear > maxDistance)
				return false;
			Vector3 n = Vector3.zero;
			n[axisNear] = signNear;
			hit._collider = this;
			hit._distance = (float)tNear;
			hit._point = ray.GetPoint((float)tNear);
			hit._normal = (t.rotation * n).normalized;
			return true;
		}
	}

	public sealed class Physics
	{
		public const int IgnoreRaycastLayer = 4;
		public const int DefaultRaycastLayers = ~IgnoreRaycastLayer;

		// Every enabled collider on an active object whose layer is in the mask, hit by the ray, nearest first.
		public static RaycastHit[] RaycastAll(Ray ray, float distance, int layerMask)
		{
			List<RaycastHit> hits = new List<RaycastHit>();
			if (ray.direction.sqrMagnitude == 0f)
				return hits.ToArray();
			foreach (Object o in EngineHost.FindLive(typeof(Collider)))
			{
				Collider c = (Collider)o;
				if (!c.enabled || (layerMask & (1 << c.gameObject.layer)) == 0)
					continue;
				RaycastHit hit;
				if (c.Intersect(ray, distance, out hit))
					hits.Add(hit);
			}
			RaycastHit[] result = hits.ToArray();
			float[] keys = new float[result.Length];
			for (int i = 0; i < keys.Length; i++)
				keys[i] = result[i].distance;
			Array.Sort(keys, result);
			return result;
		}

		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float distance, int layerMask)
		{
			RaycastHit[] hits = RaycastAll(ray, distance, layerMask);
			hitInfo = hits.Length > 0 ? hits[0] : new RaycastHit();
			return hits.Length > 0;
		}
		public static bool Raycast(Ray ray, out RaycastHit hitInfo) { return Raycast(ray, out hitInfo, Mathf.Infinity, DefaultRaycastLayers); }
	}
}
