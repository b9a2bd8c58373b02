using UnityEngine;

/// <summary>
/// Scrolls the texture of a renderer's material over an effect's time: the
/// offset and the scale go from their start to their end values.
/// </summary>
public class AnimationUV : MonoBehaviour
{
	public string _textureName = "_MainTex";
	public Vector2 _startOffset = Vector2.zero;
	public Vector2 _endOffset = Vector2.zero;
	public Vector2 _startScale = Vector2.one;
	public Vector2 _endScale = Vector2.one;

	private float _duration = 1.0f;

	/// <summary>
	/// Starts over; the animation lasts 'time' seconds.
	/// </summary>
	public void Play(float time)
	{
		_duration = time;
		Animate(0.0f);
	}

	/// <summary>
	/// Shows the texture as it is 'time' seconds after the start.
	/// </summary>
	public void Animate(float time)
	{
		Renderer uvRenderer = renderer;
		if (uvRenderer == null || uvRenderer.material == null)
		{
			return;
		}

		float t = _duration > 0.0f ? Mathf.Clamp01(time / _duration) : 1.0f;
		Material material = uvRenderer.material;
		material.SetTextureOffset(_textureName, Vector2.Lerp(_startOffset, _endOffset, t));
		material.SetTextureScale(_textureName, Vector2.Lerp(_startScale, _endScale, t));
	}
}
