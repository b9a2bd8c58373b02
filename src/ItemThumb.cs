/*
 * Shows a thumbnail on this object's renderer material from Awake on; SetTexture ignores null,
 * keeping the current texture.
 */
using UnityEngine;

public class ItemThumb : MonoBehaviour
{
	public Texture2D _thumb;

	void Awake()
	{
		SetTexture (_thumb);
	}

	public void SetTexture (Texture2D thumb)
	{
		if (thumb != null)
		{
			_thumb = thumb;
			renderer.material.mainTexture = _thumb;
		}
	}

	public Texture2D GetTexture ()
	{
		return _thumb;
	}
}
