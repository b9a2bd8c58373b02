using UnityEngine;

/**
 * Resolves asset ids to the loaded assets. An asset's id is its name, as the assets are
 * registered with the resources.
 */
public static class AssetId
{
	/**
	 * Gets the asset, or when it is empty the loaded asset with the id.
	 *
	 * @param asset asset referenced directly (may be null)
	 * @param id id of the asset, used when the asset is null
	 * @return the asset, or null when there is neither an asset nor an asset with the id
	 */
	public static T Resolve<T>(this T asset, string id) where T : Object
	{
		if(asset != null)
		{
			return asset;
		}
		
		return FromId<T>(id);
	}
	
	/**
	 * Gets the loaded asset with an id.
	 *
	 * @param id asset id
	 * @return the asset of type T with that id, or null if there is none (or the id is empty)
	 */
	public static T FromId<T>(string id) where T : Object
	{
		if(string.IsNullOrEmpty(id))
		{
			return null;
		}
		
		T found = Resources.Load(id, typeof(T)) as T;
		
		if(found == null)
		{
			Debug.LogWarning("AssetId: no " + typeof(T).Name + " with id '" + id + "'");
			return null;
		}
		
		return found;
	}
}
