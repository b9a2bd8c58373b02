/*
 * Holds the UI parts of one category filter entry and fills them from a StoreCategoryData in
 * SetInfo. SetInfo records the category id, instantiates the icon and the optional tag under their
 * anchors, and sets the label text.
 */
using UnityEngine;

public class StoreFilterHandle : MonoBehaviour
{
	public SpriteText _filterName;
	public GameObject _filterIconAnchor;
	public GameObject _filterTagAnchor;
	public UIButton _filterButton;
	public UIPanel _panel;
	public UIPanel _panelTag;
	private string _categoryId;

	public string CategoryId
	{
		set
		{
			_categoryId = value;
		}
		get
		{
			return _categoryId;
		}
	}
	

	public GameObject FilterIconAnchor
	{
		set
		{
			_filterIconAnchor = value;
		}
		get
		{
			return _filterIconAnchor;
		}
	}

	public GameObject FilterTagAnchor
	{
		set
		{
			_filterTagAnchor = value;
		}
		get
		{
			return _filterTagAnchor;
		}
	}


	public SpriteText FilterName
	{
		set
		{
			_filterName = value;
		}
		get
		{
			return _filterName;
		}
	}
	

	public UIButton FilterButton
	{
		set
		{
			_filterButton = value;
		}
		get
		{
			return _filterButton;
		}
	}
	

	public UIPanel Panel
	{
		set
		{
			_panel = value;
		}
		get
		{
			return _panel;
		}
	}
	

	public UIPanel PanelTag
	{
		set
		{
			_panelTag = value;
		}
		get
		{
			return _panelTag;
		}
	}
	

	/// <summary>
	/// PanelTag is replaced by the tag's UIPanel only when a tag prefab is set. The label keeps its
	/// previous text when the category name has no localized string.
	/// </summary>
	public void SetInfo(StoreCategoryData categoryData)
	{
		_categoryId = categoryData.CategoryId;
		if (categoryData.IconPrefab != null)
		{
			GameObject iconObject = Instantiate(categoryData.IconPrefab) as GameObject;
			Utils.SetParent(iconObject.transform, _filterIconAnchor.transform);
		}
		if (categoryData.TagPrefab != null)
		{
			GameObject tagObject = Instantiate(categoryData.TagPrefab) as GameObject;
			Utils.SetParent(tagObject.transform, _filterTagAnchor.transform);
			_panelTag = tagObject.GetComponent<UIPanel>();
		}
		
		string locale = LocaleManager.GetString(categoryData.CategoryName);
		if (!string.IsNullOrEmpty(locale))
		{
			_filterName.Text = locale;
		}
	}
}
