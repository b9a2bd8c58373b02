// Stand-in for the Unity engine: Camera, with real perspective and orthographic projections from its transform (nothing is drawn).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>
	/// Screen points become viewport fractions through pixelRect, which is the normalized rect
	/// times the Screen size. Viewport points become camera space through orthographicSize, or for
	/// perspective through the tangent of half the field of view times the depth, with aspect
	/// applied on x. Camera space maps to the world through the transform's position and rotation
	/// only. WorldToScreenPoint and ScreenPointToRay chain these steps in opposite directions.
	/// </summary>
	public enum CameraClearFlags
	{
		Skybox = 1,
		Color = 2,
		SolidColor = 2,
		Depth = 3,
		Nothing = 4
	}

	public sealed class Camera : Behaviour
	{
		[SerializeField] float m_FieldOfView = 60f;
		[SerializeField] bool m_Orthographic;
		[SerializeField] float m_OrthographicSize = 5f;
		[SerializeField] float m_NearClipPlane = 0.3f;
		[SerializeField] float m_FarClipPlane = 1000f;
		[SerializeField] float m_Depth;
		[SerializeField] int m_CullingMask = -1;
		[SerializeField] Color m_BackgroundColor = new Color(0.19215687f, 0.3019608f, 0.4745098f, 0f);
		[SerializeField] Rect m_Rect = new Rect(0f, 0f, 1f, 1f);
		[SerializeField] CameraClearFlags m_ClearFlags = CameraClearFlags.Skybox;
		[SerializeField] float m_Aspect = -1f;

		// The first enabled camera on an active object tagged "MainCamera".
		public static Camera main
		{
			get
			{
				foreach (Object o in EngineHost.FindLive(typeof(Camera)))
				{
					Camera c = (Camera)o;
					if (c.enabled && c.gameObject.CompareTag("MainCamera"))
						return c;
				}
				return null;
			}
		}
		public static Camera mainCamera { get { return main; } }

		// Enabled cameras on active objects, by depth.
		public static Camera[] allCameras
		{
			get
			{
				List<Camera> list = new List<Camera>();
				foreach (Object o in EngineHost.FindLive(typeof(Camera)))
					if (((Camera)o).enabled)
						list.Add((Camera)o);
				Camera[] result = list.ToArray();
				int[] order = new int[result.Length];
				for (int i = 0; i < order.Length; i++)
					order[i] = i;
				Array.Sort(order, (a, b) => result[a].m_Depth != result[b].m_Depth ? result[a].m_Depth.CompareTo(result[b].m_Depth) : a.CompareTo(b));
				Camera[] sorted = new Camera[result.Length];
				for (int i = 0; i < order.Length; i++)
					sorted[i] = result[order[i]];
				return sorted;
			}
		}

		public float fieldOfView { get { return m_FieldOfView; } set { m_FieldOfView = value; } }
		public float fov { get { return m_FieldOfView; } set { m_FieldOfView = value; } }
		public bool orthographic { get { return m_Orthographic; } set { m_Orthographic = value; } }
		public float orthographicSize { get { return m_OrthographicSize; } set { m_OrthographicSize = value; } }
		public float nearClipPlane { get { return m_NearClipPlane; } set { m_NearClipPlane = value; } }
		public float farClipPlane { get { return m_FarClipPlane; } set { m_FarClipPlane = value; } }
		public float depth { get { return m_Depth; } set { m_Depth = value; } }
		public int cullingMask { get { return m_CullingMask; } set { m_CullingMask = value; } }
		public Rect pixelRect
		{
			get { return new Rect(m_Rect.x * Screen.width, m_Rect.y * Screen.height, m_Rect.width * Screen.width, m_Rect.height * Screen.height); }
			set { m_Rect = new Rect(value.x / Screen.width, value.y / Screen.height, value.width / Screen.width, value.height / Screen.height); }
		}
		public float GetScreenWidth() { return Screen.width; }
		public float GetScreenHeight() { return Screen.height; }

		// Width over height of the camera's viewport, unless set.
		public float aspect
		{
			get
			{
				if (m_Aspect > 0f)
					return m_Aspect;
				Rect r = pixelRect;
				return r.height > 0f ? r.width / r.height : 1f;
			}
			set { m_Aspect = value; }
		}

		float TanHalfFov { get { return (float)Math.Tan(m_FieldOfView * 0.5 * Math.PI / 180.0); } }

		// Camera space: x right, y up, z along the view direction (the transform's forward); scale is ignored.
		Vector3 ToCameraSpace(Vector3 world)
		{
			Transform t = transform;
			return Quaternion.Inverse(t.rotation) * (world - t.position);
		}

		Vector3 FromCameraSpace(Vector3 local)
		{
			Transform t = transform;
			return t.position + t.rotation * local;
		}

		public Vector3 WorldToViewportPoint(Vector3 position)
		{
			Vector3 p = ToCameraSpace(position);
			float nx, ny;
			if (m_Orthographic)
			{
				nx = p.x / (m_OrthographicSize * aspect);
				ny = p.y / m_OrthographicSize;
			}
			else
			{
				float z = Math.Abs(p.z) < 1e-7f ? 1e-7f : p.z;
				nx = p.x / (z * TanHalfFov * aspect);
				ny = p.y / (z * TanHalfFov);
			}
			return new Vector3((nx + 1f) * 0.5f, (ny + 1f) * 0.5f, p.z);
		}

		public Vector3 ViewportToWorldPoint(Vector3 position)
		{
			float nx = position.x * 2f - 1f;
			float ny = position.y * 2f - 1f;
			float z = position.z;
			Vector3 local;
			if (m_Orthographic)
				local = new Vector3(nx * m_OrthographicSize * aspect, ny * m_OrthographicSize, z);
			else
				local = new Vector3(nx * z * TanHalfFov * aspect, ny * z * TanHalfFov, z);
			return FromCameraSpace(local);
		}

		public Vector3 ViewportToScreenPoint(Vector3 position)
		{
			Rect r = pixelRect;
			return new Vector3(r.x + position.x * r.width, r.y + position.y * r.height, position.z);
		}

		public Vector3 ScreenToViewportPoint(Vector3 position)
		{
			Rect r = pixelRect;
			return new Vector3(r.width != 0f ? (position.x - r.x) / r.width : 0f, r.height != 0f ? (position.y - r.y) / r.height : 0f, position.z);
		}

		// z of the result: the distance along the view direction.
		public Vector3 WorldToScreenPoint(Vector3 position) { return ViewportToScreenPoint(WorldToViewportPoint(position)); }

		// position.z: the distance along the view direction.
		public Vector3 ScreenToWorldPoint(Vector3 position) { return ViewportToWorldPoint(ScreenToViewportPoint(position)); }

		// A ray from the near plane through the viewport point.
		public Ray ViewportPointToRay(Vector3 position)
		{
			float nx = position.x * 2f - 1f;
			float ny = position.y * 2f - 1f;
			Transform t = transform;
			if (m_Orthographic)
			{
				Vector3 origin = FromCameraSpace(new Vector3(nx * m_OrthographicSize * aspect, ny * m_OrthographicSize, m_NearClipPlane));
				return new Ray(origin, t.rotation * Vector3.forward);
			}
			Vector3 dir = new Vector3(nx * TanHalfFov * aspect, ny * TanHalfFov, 1f);
			return new Ray(FromCameraSpace(dir * m_NearClipPlane), t.rotation * dir);
		}

		public Ray ScreenPointToRay(Vector3 position) { return ViewportPointToRay(ScreenToViewportPoint(position)); }
	}
}
