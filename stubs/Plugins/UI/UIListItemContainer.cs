// Stand-in for the sprite-based UI toolkit (EZ GUI style): UIListItemContainer, an object (with its controls below it) that a UIScrollList holds as one item.
using System;
using UnityEngine;

public class UIListItemContainer : MonoBehaviour, IUIListObject
{
	[NonSerialized]
	private object _data;

	public object Data
	{
		get { return _data; }
		set { _data = value; }
	}
}
