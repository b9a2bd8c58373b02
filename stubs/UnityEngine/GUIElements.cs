// Stand-in for the Unity engine: the old screen-space GUIElement components (GUITexture, GUIText) as plain state holders (nothing is drawn).
using System;

namespace UnityEngine
{
	public class GUIElement : Behaviour
	{
		// The element's rectangle on the screen, in pixels.
		public virtual Rect GetScreenRect() { return new Rect(0f, 0f, 0f, 0f); }
		public Rect GetScreenRect(Camera camera) { return GetScreenRect(); }

		public bool HitTest(Vector3 screenPosition) { return GetScreenRect().Contains(screenPosition); }
		public bool HitTest(Vector3 screenPosition, Camera camera) { return HitTest(screenPosition); }
	}

	public sealed class GUITexture : GUIElement
	{
		[SerializeField] Texture m_Texture;
		[SerializeField] Color m_Color = new Color(0.5f, 0.5f, 0.5f, 0.5f);
		[SerializeField] Rect m_PixelInset;

		public Texture texture { get { return m_Texture; } set { m_Texture = value; } }
		public Color color { get { return m_Color; } set { m_Color = value; } }
		public Rect pixelInset { get { return m_PixelInset; } set { m_PixelInset = value; } }

		// The object's x/y (viewport) and scale place the inset on the screen, as Unity does.
		public override Rect GetScreenRect()
		{
			Transform t = transform;
			Vector3 p = t.position, s = t.lossyScale;
			float w = s.x * Screen.width + m_PixelInset.width;
			float h = s.y * Screen.height + m_PixelInset.height;
			float x = p.x * Screen.width - s.x * Screen.width * 0.5f + m_PixelInset.x;
			float y = p.y * Screen.height - s.y * Screen.height * 0.5f + m_PixelInset.y;
			return new Rect(x, y, w, h);
		}
	}

	public sealed class GUIText : GUIElement
	{
		[SerializeField] string m_Text = "";
		[SerializeField] Color m_Color = Color.white;
		[SerializeField] int m_FontSize;
		[SerializeField] Vector2 m_PixelOffset;
		[SerializeField] Material m_Material;

		public string text { get { return m_Text; } set { m_Text = value; } }
		public Color color { get { return m_Color; } set { m_Color = value; } }
		public int fontSize { get { return m_FontSize; } set { m_FontSize = value; } }
		public Vector2 pixelOffset { get { return m_PixelOffset; } set { m_PixelOffset = value; } }
		public Material material
		{
			get
			{
				if (m_Material == null)
					m_Material = new Material(Shader.Find("GUI/Text Shader"));
				return m_Material;
			}
			set { m_Material = value; }
		}
	}
}
