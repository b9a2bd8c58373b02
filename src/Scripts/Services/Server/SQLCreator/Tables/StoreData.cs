using System;
using UnityEngine;

[Serializable]
public class StoreData
{
    public string _id;
    /// <summary>
    /// Joins the base id and the suffix in AddIdSuffix, so "Sword" with "2" becomes "Sword^2".
    /// </summary>
    public static char OneTimeSeparator = '^';
    /// <summary>
    /// Also used as an id, so every suggested entry has the id "Featured" and every gift the id
    /// "Gift".
    /// </summary>
    private static string FeaturedCategory = "Featured";
    private static string GiftCategory = "Gift";
    public static string GiftId = "Gift";

    /// <summary>
    /// Gets or sets the id.
    /// </summary>
    /// <value>The id.</value>
    public string Id
    {
        get { return _id; }
        set { _id = value; }
    }

    [TextId]
    public string _description;

    /// <summary>
    /// Private, so it is not serialized and must be assigned at runtime. ShallowCopy shares this
    /// reference with the original.
    /// </summary>
    private ItemData _itemData;

	public int _order;
    public bool _visibleOnStore = true;
    public bool _visibleOnMiniStore = true;
    public bool _keepVisibleOnStoreIfOwned;
	public bool _sugestedItem;
    public bool _oneTimeConsumable;
	
	public string _category;

	public Texture2D _promoBadge;
	
	public string _promoStartDate;
	public string _promoStartTime;
	public string _promoEndDate;
	public string _promoEndTime;

	public int _requiredLevel;

	public Cost _buyCost;
	public Cost _promoBuyCost;

	public IAPCost _iapCost;

    /// <summary>
    /// Set only by SetAsSuggested or Recommend.
    /// </summary>
    private bool _recommended;

    /// <summary>
    /// Gets or sets the item data.
    /// </summary>
    /// <value>The item data.</value>
    public ItemData ItemData
    {
        get { return _itemData; }
        set { _itemData = value; }
    }

	public int Order
	{
		get{ return _order; }
	}

    public bool VisibleOnStore
    {
        get { return _visibleOnStore; }
        set { _visibleOnStore = value; }
    }

    public bool VisibleOnMiniStore
    {
        get { return _visibleOnMiniStore; }
    }

    public bool KeepVisibleOnStoreIfOwned
    {
        get { return _keepVisibleOnStoreIfOwned; }    
    }

	public bool SugestedItem
	{
		get{ return _sugestedItem; }
	}

    public bool OneTimeConsumable
    {
        get { return _oneTimeConsumable; }
        set{_oneTimeConsumable = value;}
    }

	public string Category
	{
		get{ return _category; }
	}

    public Texture2D PromoBadge
    {
        get { return _promoBadge; }
        set { _promoBadge = value; }
    }

	public string PromoStartDate
	{
		get{ return _promoStartDate; }
	}

	public string PromoStartTime
	{
		get{ return _promoStartTime; }
	}

	public string PromoEndDate
	{
		get{ return _promoEndDate; }
	}

	public string PromoEndTime
	{
		get{ return _promoEndTime; }
	}

    public int RequiredLevel
	{
		get{ return _requiredLevel; }
	}

    public bool Recommended
    {
        get { return _recommended; }
    }

    public string Description
    {
        get { return _description; }
	}

	public Cost BuyCost
	{
		get{ return _buyCost; }
	}
	
	public Cost PromoBuyCost
	{
		get{ return _promoBuyCost; }
	}

	public IAPCost IapCost
	{
		get{ return _iapCost; }
		set { _iapCost = value; }
	}

    /// <summary>
    /// Create a new Store item with the same values
    /// </summary>
    /// <returns></returns>
	public StoreData ShallowCopy()
	{
		// Memberwise copy in which the Cost, IAPCost, texture and ItemData references are shared
		// with the original. StoreDatabase.DeepCopy replaces the two Cost fields.
		return (StoreData)this.MemberwiseClone();
	}

    /// <summary>
    /// Validates the data, ensuring it can be used safely
    /// </summary>
    /// <returns></returns>
    public bool Validate()
    {
        // StoreDatabase.Add skips items that fail here, namely those with an empty id or an id
        // containing a space.
        if (string.IsNullOrEmpty(_id))
        {
            Debug.LogWarning("Store Item disabled: Empty Id: ", _itemData);
            return false;
        }

        if (_id.Contains(" "))
        {
            Debug.LogWarning("Store Item disabled: Id cannot contain spaces: " + _id, _itemData);
            return false;
        }

        return true;
    }

    public void AddIdSuffix(string suffix)
    {
        // Repeated calls stack suffixes, so "A" with "1" and then "2" becomes "A^1^2".
        _id = _id + OneTimeSeparator + suffix;
    }

    public void RestoreGiftId()
    {
        // Sets the id back to the shared gift id, undoing any suffix.
        _id = GiftCategory;
    }

    /// <summary>
    /// Sets the item as a gift
    /// </summary>
    public void SetAsGift(int order)
    {
        // Gifts are hidden from both the store and the mini store, and order sets their position.
        _id = GiftCategory;
        _category = GiftCategory;
        _visibleOnStore = false;
        _visibleOnMiniStore = false;
        _order = order;
    }

    /// <summary>
    /// Sets the item as suggested
    /// </summary>
    public void SetAsSuggested()
    {
        // StoreDatabase keys this as ItemData.Id + "_Featured", so it can hold only one suggested
        // entry per ItemData.
        _id = FeaturedCategory;
        _category = FeaturedCategory;
        _order = 1;
        _recommended = true;
    }

    /// <summary>
    /// Recommends this item
    /// </summary>
    public void Recommend(float discount, StoreDatabase database, StoreDatabase databaseCopy)
    {
        // Marks this item as recommended, then either updates the Featured entry of the same
        // ItemData in databaseCopy or adds a new suggested copy there.
        _recommended = true;

        //if the object has no discount configured, use the percentage
        if (_promoBuyCost.SoftCurrency == 0 &&
            _promoBuyCost.HardCurrency == 0 &&
            discount < 1)
        {
            Cost promo = new Cost();
            int percentualValue = 100;

            promo.SoftCurrency = (_buyCost.SoftCurrency * percentualValue)/100;
            promo.HardCurrency = (_buyCost.HardCurrency * percentualValue)/100;
            _buyCost = promo;
        }


		//Search all add-ins for a suggested entry
        StoreData featured = null;
		// An index found in database is looked up in databaseCopy, so both must enumerate in the
		// same order.
		foreach(StoreData s in ItemData.StoreData)
		{
			//if found a suggest add-in, add this item to the store
			if(s.Category == FeaturedCategory)
			{
				//find the store index
				int index = database.GetElementIndex(s);
				
				//if the corresponding entry is found
				featured = databaseCopy.GetElementAtIndex(index);
                if (featured != null)
				{
                    featured.SetAsSuggested();
                    featured.VisibleOnStore = true;

                    // The price is written into featured's existing Cost object, so every entry
                    // that shares that object sees the new price.
                    featured.BuyCost.HardCurrency = this.BuyCost.HardCurrency;
                    featured.BuyCost.SoftCurrency = this.BuyCost.SoftCurrency;
    				return;
                }
			}
		}
        //if no existing entry was found, create a new one
        StoreData copy = this.ShallowCopy();
        // The copy shares _buyCost with this item because ShallowCopy does not clone it.
        copy.SetAsSuggested();
        databaseCopy.Add(copy);
	}
}
