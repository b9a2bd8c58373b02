using UnityEngine;

/// <summary>
/// Helpers on materials.
/// </summary>
public static class MaterialExtensions
{
	/// <summary>
	/// Sets the texture of the named property when the material has that property.
	/// </summary>
	public static void TrySetTexture(this Material material, string propertyName, Texture texture)
	{
		if (material != null && material.HasProperty(propertyName))
		{
			material.SetTexture(propertyName, texture);
		}
	}
}
