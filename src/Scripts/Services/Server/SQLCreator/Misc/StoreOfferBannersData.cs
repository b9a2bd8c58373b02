using UnityEngine;

/// <summary>
/// Read-only flags for the store's new-sale and new-item banners, taken from the asset's serialized
/// fields.
/// </summary>
public class StoreOfferBannersData : ScriptableObject
{
    public bool _showNewSaleBanner;
    public bool _showNewItemBanner;

    /// <summary>
    /// Gets a value indicating whether this <see cref="StoreOfferBannersData"/> show new sale banner.
    /// </summary>
    /// <value><c>true</c> if show new sale banner; otherwise, <c>false</c>.</value>
    public bool ShowNewSaleBanner
    {
        get { return _showNewSaleBanner; }
    }

    /// <summary>
    /// Gets a value indicating whether this <see cref="StoreOfferBannersData"/> show new item banner.
    /// </summary>
    /// <value><c>true</c> if show new item banner; otherwise, <c>false</c>.</value>
    public bool ShowNewItemBanner
    {
        get { return _showNewItemBanner; }
    }
}
