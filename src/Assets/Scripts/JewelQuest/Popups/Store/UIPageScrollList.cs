using System;
using System.Collections.Generic;
using UnityEngine;

// A scroll list over a long list of data entries: it holds a page of item objects (cloned from _itemPrefab)
// and, as the list scrolls, gives each one the data index it shows now (EventFreeData for the index it leaves,
// EventFillData for the new one, EventItemEnterVisibleArea for an index that came into view).
public class UIPageScrollList : UIScrollList
{
	public delegate void ListItemDelegate(IUIListObject item, int index);

	// the item object the list clones for its page
	public GameObject _itemPrefab;
	// how many items show at once
	public int _itemsPerPage = 4;
	// how far (in screen pixels) a finger must slide on the list to turn a page, and how long the page takes to scroll
	public float _swipeDistance = 40f;
	public float _pageScrollTime = 0.5f;

	[HideInInspector]
	public int _totalItens;

	public ListItemDelegate EventFillData;
	public ListItemDelegate EventFreeData;
	public ListItemDelegate EventItemEnterVisibleArea;

	// the data index each item of the page shows (-1: none yet)
	[NonSerialized]
	private List<int> _itemIndexes = new List<int>();

	// scroll in data indexes (the index of the first item shown): from, to, real start time, seconds
	[NonSerialized]
	private float _scrollFrom;

	[NonSerialized]
	private float _scrollTo;

	[NonSerialized]
	private float _scrollStart;

	[NonSerialized]
	private float _scrollTime;

	// the data index ScrollToItemIndex asked for, told as entering the visible area when the list gets there (-1: none)
	[NonSerialized]
	private int _scrollTarget = -1;

	[NonSerialized]
	private bool _canScroll = true;

	[NonSerialized]
	private bool _dragging;

	[NonSerialized]
	private Vector2 _dragStart;

	public bool AutoScrolling
	{
		get { return _scrollTime > 0f && Time.realtimeSinceStartup - _scrollStart < _scrollTime; }
	}

	// Whether a finger may scroll the list.
	public bool CanScroll
	{
		get { return _canScroll; }
		set { _canScroll = value; }
	}

	// 0 with the first data entry first, 1 with the last page shown.
	public override float ScrollPosition
	{
		get
		{
			int last = LastFirstIndex();
			return last > 0 ? Mathf.Clamp01(CurrentFirst() / last) : 0f;
		}
		set { ScrollListTo(value); }
	}

	public override void ScrollListTo(float pos)
	{
		_scrollTarget = -1;
		_scrollTime = 0f;
		_scrollFrom = _scrollTo = Mathf.Clamp01(pos) * LastFirstIndex();
	}

	// Makes the page for that many data entries; the items are filled from the next frame on.
	public void Init(int totalItems)
	{
		if (Count > 0)
		{
			ClearList(true);
		}
		_totalItens = Math.Max(0, totalItems);
		ScrollListTo(0f);
		MakeItems();
	}

	// The number of data entries changed: the page grows or shrinks to it, the scroll stays where it can.
	public void ResetTotal(int totalItems)
	{
		float first = CurrentFirst();
		_totalItens = Math.Max(0, totalItems);
		if (Math.Min(_totalItens, Math.Max(1, _itemsPerPage)) != Count)
		{
			ClearList(true);
			MakeItems();
		}
		_scrollTime = 0f;
		_scrollFrom = _scrollTo = Mathf.Clamp(first, 0f, LastFirstIndex());
	}

	// Fills every item again with its data (the data changed).
	public void RefreshListItems()
	{
		ShowPage(true);
	}

	// Scrolls so that this data entry is shown (first, or on the last page), over that many seconds.
	public void ScrollToItemIndex(int index, float scrollTime)
	{
		ScrollToFirst(index, scrollTime);
		_scrollTarget = Mathf.Clamp(index, 0, _totalItens - 1);
	}

	public override void ClearList(bool destroy)
	{
		if (destroy)
		{
			// out of the list at once, so the dying items are not taken for live ones this frame
			for (int i = 0; i < Count; i++)
			{
				IUIListObject item = GetItem(i);
				if (item != null && item.gameObject != null)
				{
					item.gameObject.transform.parent = null;
				}
			}
		}
		base.ClearList(destroy);
		_itemIndexes.Clear();
	}

	private void Update()
	{
		TakeSwipe();
		ShowPage(false);
	}

	private void MakeItems()
	{
		if (_itemPrefab == null)
		{
			Debug.LogError("UIPageScrollList " + name + ": no item prefab");
			return;
		}
		int count = Math.Min(_totalItens, Math.Max(1, _itemsPerPage));
		for (int i = 0; i < count; i++)
		{
			GameObject go = Instantiate(_itemPrefab) as GameObject;
			go.name = "Item";
			AddItem(go);
			_itemIndexes.Add(-1);
		}
	}

	// Gives each item the data index it shows now (all of them again if refill).
	private void ShowPage(bool refill)
	{
		if (EventFillData == null || Count == 0)
		{
			return;
		}
		int first = Mathf.Clamp(Mathf.RoundToInt(CurrentFirst()), 0, LastFirstIndex());
		List<int> shown = new List<int>(_itemIndexes);
		List<int> entered = new List<int>();
		for (int i = 0; i < Count && i < _itemIndexes.Count; i++)
		{
			IUIListObject item = GetItem(i);
			int index = first + i;
			int old = _itemIndexes[i];
			if (old == index && !refill)
			{
				continue;
			}
			if (old != index)
			{
				if (old >= 0 && EventFreeData != null)
				{
					EventFreeData(item, old);
				}
				if (!shown.Contains(index))
				{
					entered.Add(index);
				}
			}
			_itemIndexes[i] = index;
			item.gameObject.name = "Item" + index;
			EventFillData(item, index);
		}
		// the last one told is the first shown of those that came into view
		entered.Sort();
		for (int i = entered.Count - 1; i >= 0; i--)
		{
			if (EventItemEnterVisibleArea != null)
			{
				EventItemEnterVisibleArea(GetItem(entered[i] - first), entered[i]);
			}
		}
		// at the end of a scroll to an item, that item is told last (it may not be the first shown, on the last page)
		if (_scrollTarget >= first && _scrollTarget < first + Count && !AutoScrolling)
		{
			int target = _scrollTarget;
			_scrollTarget = -1;
			if (EventItemEnterVisibleArea != null)
			{
				EventItemEnterVisibleArea(GetItem(target - first), target);
			}
		}
	}

	// A finger that goes down on the list and slides sideways turns a page.
	private void TakeSwipe()
	{
		if (Input.touchCount == 0)
		{
			_dragging = false;
			return;
		}
		Touch touch = Input.GetTouch(0);
		if (touch.phase == TouchPhase.Began)
		{
			_dragging = IsOnList(touch.position);
			_dragStart = touch.position;
		}
		else if ((touch.phase == TouchPhase.Ended || touch.phase == TouchPhase.Canceled) && _dragging)
		{
			_dragging = false;
			Vector2 delta = touch.position - _dragStart;
			if (_canScroll && touch.phase == TouchPhase.Ended && Math.Abs(delta.x) >= _swipeDistance && Math.Abs(delta.x) > Math.Abs(delta.y))
			{
				int first = Mathf.RoundToInt(_scrollTo);
				_scrollTarget = -1;
				ScrollToFirst(delta.x < 0f ? first + Count : first - Count, _pageScrollTime);
			}
		}
	}

	private bool IsOnList(Vector2 screenPos)
	{
		Camera camera = UIManager.mainCamera;
		RaycastHit hit;
		return camera != null && Physics.Raycast(camera.ScreenPointToRay(new Vector3(screenPos.x, screenPos.y, 0f)), out hit) && hit.collider.transform.IsChildOf(transform);
	}

	private void ScrollToFirst(int index, float scrollTime)
	{
		float target = Mathf.Clamp(index, 0, LastFirstIndex());
		if (scrollTime <= 0f)
		{
			_scrollTime = 0f;
			_scrollFrom = _scrollTo = target;
			return;
		}
		_scrollFrom = CurrentFirst();
		_scrollTo = target;
		_scrollStart = Time.realtimeSinceStartup;
		_scrollTime = scrollTime;
	}

	// The data index of the first item shown, between two while scrolling.
	private float CurrentFirst()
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

	private int LastFirstIndex()
	{
		return Math.Max(0, _totalItens - Count);
	}
}
