using System;
using UnityEngine;

/**
 * Textures made for each language (banners, badges): picks the one to show.
 */
public class LocaleTexture
{
	// language whose texture is shown
	private const string ShownLanguage = "en";
	
	/**
	 * A texture and the language it is made for.
	 */
	[Serializable]
	public class Textures
	{
		public string _language;
		public Texture2D _texture;
	}
	
	/**
	 * Gets the English texture of a set, or the first one when there is no English texture.
	 *
	 * @param textures textures by language
	 * @return the texture, or null when the set is empty
	 */
	public static Texture2D GetTexture(Textures[] textures)
	{
		if(textures == null || textures.Length == 0)
		{
			return null;
		}
		
		for(int i = 0; i < textures.Length; i++)
		{
			if(textures[i] != null && string.Equals(textures[i]._language, ShownLanguage, StringComparison.OrdinalIgnoreCase))
			{
				return textures[i]._texture;
			}
		}
		
		return textures[0] != null ? textures[0]._texture : null;
	}
}
