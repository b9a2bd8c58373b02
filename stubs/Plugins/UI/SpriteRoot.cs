// Stand-in for the sprite-based UI toolkit (EZ GUI style): SpriteRoot, the base of every sprite: its size, colour, texture and shown state (nothing is drawn).
using UnityEngine;

[RequireComponent(typeof(MeshRenderer))]
public abstract class SpriteRoot : MonoBehaviour
{
	// size in local units; the sprite is centred on its object
	public float width;
	public float height;

	// colour the sprite is tinted with
	public Color color = Color.white;

	[SerializeField]
	private bool _hidden;

	public virtual Color Color
	{
		get { return color; }
		set { SetColor(value); }
	}

	public virtual void SetColor(Color c)
	{
		color = c;
	}

	// Hides or shows the sprite (its renderer too, when it has one).
	public virtual void Hide(bool tf)
	{
		_hidden = tf;
		Renderer r = GetComponent<Renderer>();
		if (r != null)
		{
			r.enabled = !tf;
		}
	}

	public bool IsHidden()
	{
		return _hidden;
	}

	public void SetSize(float width, float height)
	{
		this.width = width;
		this.height = height;
	}

	// Shows the texture on the sprite's material.
	public void SetTexture(Texture2D tex)
	{
		Renderer r = GetComponent<Renderer>();
		if (r != null)
		{
			r.material.mainTexture = tex;
		}
	}

	// The corners in local space: upper left, lower left, lower right, upper right (the filled part of a progress bar).
	public Vector3[] GetVertices()
	{
		float left = -width * 0.5f;
		float right = left + width * FilledFraction();
		float top = height * 0.5f;
		float bottom = -top;
		return new Vector3[]
		{
			new Vector3(left, top, 0f),
			new Vector3(left, bottom, 0f),
			new Vector3(right, bottom, 0f),
			new Vector3(right, top, 0f)
		};
	}

	// The part of the width that is drawn.
	internal virtual float FilledFraction()
	{
		return 1f;
	}
}
