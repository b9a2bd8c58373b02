/*
 * Lists tutorial UI objects. An empty slot is resolved by loading the asset from the stored id at
 * the same index.
 */
using UnityEngine;

public class TutorialUI : ScriptableObject {
	[Late]
	public GameObject[] _UI;
	[HideInInspector]
	public string[] _UIIds;

	public GameObject this[int index]{
		get{
			return _UI[index]? _UI[index] : AssetId.FromId<GameObject>(_UIIds[index]);
		}
	}
}
