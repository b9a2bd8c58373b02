using System;
using UnityEngine;

[Serializable]
public class StoreCategoryData
{
    public string _categoryId;
    [TextId]
    public string _categoryName;
    public GameObject _iconPrefab;
    public GameObject _tagPrefab;
    /// <summary>
    /// New entries default to true. The property below has no setter, so it only exposes the
    /// serialized field.
    /// </summary>
    public bool _isAlignedByEquipped = true;

    /// <summary>
    /// Gets or sets the category id;
    /// </summary>
    /// <value>The _ category identifier.</value>
    public string CategoryId
    {
        get { return _categoryId; }
        set { _categoryId = value; }
    }

    /// <summary>
    /// Gets or sets the name of the _ category.
    /// </summary>
    /// <value>The _ category name.</value>
    public string CategoryName
    {
        get { return _categoryName; }
        set { _categoryName = value; }
    }

    /// <summary>
    /// Gets or sets the prefab.
    /// </summary>
    /// <value>The prefab.</value>
    public GameObject IconPrefab
    {
        get { return _iconPrefab; }
        set{_iconPrefab = value;}
    }

    public GameObject TagPrefab
    {
        get { return _tagPrefab; }
        set { _tagPrefab = value; }
    }

    public bool IsAlignedByEquipped
    {
        get { return _isAlignedByEquipped; }
    }
}

public class StoreCategoryDataList : ScriptableObject
{
    public StoreCategoryData[] _categories;

    public StoreCategoryData[] Categories
    {
        get { return _categories; }
    }

    /// <summary>
    /// Linear search by id that returns the first match. Gives an empty string when no category has
    /// that id, and throws if _categories is null.
    /// </summary>
    public string GetCategoryName(string categoryId)
    {
        foreach (StoreCategoryData data in _categories)
        {
            if (data.CategoryId == categoryId)
                return data.CategoryName;
        }
        return string.Empty;
    }
}
