// Stand-in for the sprite-based UI toolkit (EZ GUI style): UIScrollList, a list of items laid out in a row under the list's object, with a scroll position (0 first item .. 1 last item).
// Items keep their places while the list scrolls, so that each can be touched by its path.
using System;
using System.Collections.Generic;
using UnityEngine;

public class UIScrollList : MonoBehaviour, IUIObject
{
	// room left between two items, in local units
	private const float ItemGap = 0.1f;

	[NonSerialized]
	private List<IUIListObject> _items = new List<IUIListObject>();

	[NonSerialized]
	private object _data;

	// scroll position and the scroll under way (from, to, real start time, seconds)
	[NonSerialized]
	private float _scrollFrom;

	[NonSerialized]
	private float _scrollTo;

	[NonSerialized]
	private float _scrollStart;

	[NonSerialized]
	private float _scrollTime;

	public object Data
	{
		get { return _data; }
		set { _data = value; }
	}

	public virtual int Count
	{
		get { return _items.Count; }
	}

	// 0 at the first item, 1 at the last; while scrolling over time, where the scroll is now.
	public virtual float ScrollPosition
	{
		get
		{
			if (_scrollTime <= 0f)
			{
				return _scrollTo;
			}
			float t = (Time.realtimeSinceStartup - _scrollStart) / _scrollTime;
			if (t >= 1f)
			{
				_scrollTime = 0f;
				return _scrollTo;
			}
			return Mathf.Lerp(_scrollFrom, _scrollTo, Mathf.Clamp01(t));
		}
		set { ScrollListTo(value); }
	}

	// Scrolls there at once.
	public virtual void ScrollListTo(float pos)
	{
		_scrollTime = 0f;
		_scrollFrom = _scrollTo = Mathf.Clamp01(pos);
	}

	// Scrolls to an item over that many seconds (at once for 0).
	public virtual void ScrollToItem(int index, float scrollTime)
	{
		if (_items.Count == 0)
		{
			return;
		}
		index = Math.Max(0, Math.Min(index, _items.Count - 1));
		float target = _items.Count > 1 ? (float)index / (_items.Count - 1) : 0f;
		if (scrollTime <= 0f)
		{
			ScrollListTo(target);
			return;
		}
		_scrollFrom = ScrollPosition;
		_scrollTo = target;
		_scrollStart = Time.realtimeSinceStartup;
		_scrollTime = scrollTime;
	}

	public virtual void ScrollToItem(IUIListObject item, float scrollTime)
	{
		int index = _items.IndexOf(item);
		if (index >= 0)
		{
			ScrollToItem(index, scrollTime);
		}
	}

	// Adds an item at the end: it goes under the list's object.
	public virtual void AddItem(IUIListObject item)
	{
		if (item == null || item.gameObject == null)
		{
			return;
		}
		_items.Add(item);
		item.gameObject.transform.SetParent(transform, false);
		PositionItems();
	}

	// Adds the list item of an object (a UIListItemContainer is put on it if it has none).
	public virtual void AddItem(GameObject itemGO)
	{
		if (itemGO == null)
		{
			return;
		}
		IUIListObject item = itemGO.GetComponent(typeof(IUIListObject)) as IUIListObject;
		if (item == null)
		{
			item = itemGO.AddComponent<UIListItemContainer>();
		}
		AddItem(item);
	}

	// The item at that index (null if there is none).
	public virtual IUIListObject GetItem(int index)
	{
		if (index < 0 || index >= _items.Count)
		{
			return null;
		}
		return _items[index];
	}

	// Removes every item (destroying their objects if asked) and scrolls back to the start.
	public virtual void ClearList(bool destroy)
	{
		if (destroy)
		{
			foreach (IUIListObject item in _items)
			{
				Component c = item as Component;
				if (c != null)
				{
					Destroy(c.gameObject);
				}
			}
		}
		_items.Clear();
		ScrollListTo(0f);
	}

	// Lays the items out in a row from the list's origin, each as wide as its colliders.
	public virtual void PositionItems()
	{
		_items.RemoveAll(i => i == null || (i is Component && (Component)i == null));
		float x = 0f;
		float scale = transform.lossyScale.x;
		foreach (IUIListObject item in _items)
		{
			Transform t = item.gameObject.transform;
			float width = ItemWidth(t) / (scale != 0f ? Math.Abs(scale) : 1f);
			Vector3 p = t.localPosition;
			t.localPosition = new Vector3(x + width * 0.5f, p.y, p.z);
			x += width + ItemGap;
		}
	}

	// The width of an item's colliders (1 if it has none).
	private static float ItemWidth(Transform item)
	{
		Collider[] colliders = item.GetComponentsInChildren<Collider>(true);
		bool any = false;
		float min = 0f, max = 0f;
		foreach (Collider c in colliders)
		{
			Bounds b = c.bounds;
			if (!any || b.min.x < min)
			{
				min = b.min.x;
			}
			if (!any || b.max.x > max)
			{
				max = b.max.x;
			}
			any = true;
		}
		return any && max > min ? max - min : 1f;
	}
}
