using UnityEngine;

/**
 * Component that keeps track of the name of a prefab.
 */
 
[AddComponentMenu("Utils/Prefab Name")]
public class PrefabName : MonoBehaviour
{
	/**
	 * Prefab name.
	 */
	public string _prefabName;
	
	/**
	 * Gets name.
	 */
	public string Name
	{
		get
		{
			return _prefabName;
		}
	}
	
	/**
	 * Initialization.
	 */
	void OnEnable()
	{
		// Only warns. A null or empty name stays set, and Name returns it unchanged.
		if(_prefabName == null || _prefabName.Length == 0)
		{
			Debug.LogWarning("Empty prefab name", this);
		}
	}
}
