// Stand-in for the Unity engine: the old screen-space GUIElement components (GUITexture, GUIText) as plain state holders (nothing is drawn).
using System;

namespace UnityEngine
{
	public class GUIElement : Behaviour
	{
	}

	public sealed class GUITexture : GUIElement
	{
		[SerializeField] Texture m_Texture;
		[SerializeField] Color m_Color = new Color(0.5f, 0.5f, 0.5f, 0.5f);
		[SerializeField] Rect m_PixelInset;

		public Color color { get { return m_Color; } set { m_Color = value; } }
		public Rect pixelInset { get { return m_PixelInset; } set { m_PixelInset = value; } }
	}

	public sealed class GUIText : GUIElement
	{
		[SerializeField] string m_Text = "";
		[SerializeField] Color m_Color = Color.white;
		[SerializeField] int m_FontSize;
		[SerializeField] Vector2 m_PixelOffset;
		[SerializeField] Material m_Material;

		public string text { get { return m_Text; } set { m_Text = value; } }
	}
}
