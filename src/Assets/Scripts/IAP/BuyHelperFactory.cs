/*
 * Scene component that holds the localized text ids and settings for purchases and hands out
 * BuyHelper objects bound to one player profile. Init must run first: it stores the profile, keeps
 * the suggested store items as the pack candidates, and registers the distinct Android IAP ids
 * with RemotePurchase. Create then builds a fresh BuyHelper per screen, each with its own
 * pending-order state.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class BuyHelperFactory : MonoBehaviour
{
    [TextId]
    public string _buyConfirmationTextId;

    [TextId]
    public string _buyConfirmationGenericTextId;

    [TextId]
    public string _buyConfirmationTitleTextId;

    [TextId]
    public string _remotePurchaseSuccessfulTextId;

    [TextId]
    public string _remotePurchaseSuccessfulTitleTextId;

    [TextId]
    public string _remotePurchaseFailTextId;

    [TextId]
    public string _remotePurchaseFailTitleTextId;

    [TextId]
    public string _softCurrencyNeededTextId;

    [TextId]
    public string _hardCurrencyNeededTextId;

    [TextId]
    public string _currencySugestionTitleTextId;

    [TextId]
    public string _currencySugestionTextId;

    [TextId]
    public string _yes;

    [TextId]
    public string _no;

    public GameObject _softCurrencyIcon;

    public GameObject _hardCurrencyIcon;

    public float _infoPopupTime;

    private PlayerProfile _playerProfile;

    private IEnumerable<StoreData> _currencyItemList;

    /// <summary>
    /// Cached scene instance behind Instance.
    /// </summary>
    private static BuyHelperFactory _instance = null;

    public static BuyHelperFactory Instance
    {
        get
        {
            // The lookup runs on first use and again after the cached component is destroyed,
            // because Unity's bool conversion of an Object is false once it is destroyed. Instance
            // returns null when no such component is in the scene.
            if (_instance == null || !_instance)
            {
                _instance = Object.FindObjectOfType(typeof(BuyHelperFactory)) as BuyHelperFactory;
            }
            return _instance;
        }
    }

    public void Init(PlayerProfile playerProfile, IEnumerable<StoreData> storeDataList)
    {
        _playerProfile = playerProfile;
        // Where is lazy, so the filter re-runs over storeDataList every time a BuyHelper
        // enumerates the list.
        _currencyItemList = Enumerable.Where(storeDataList, (StoreData i) => i.SugestedItem == true);
        // Grouping by Android IAP id yields each id once, taken only from items with a valid IAP
        // cost.
        IEnumerable<string> enumerable = Enumerable.Select(Enumerable.GroupBy(Enumerable.Where(storeDataList, (StoreData i) => i.IapCost.IsValid()), (StoreData i) => i.IapCost.IapIdAndroid, (StoreData i) => i), (IGrouping<string, StoreData> a) => a.Key);
        if (enumerable != null)
        {
            RemotePurchase.Instance.Init(Enumerable.ToArray(enumerable));
        }
    }

    public BuyHelper Create(BuyHelper.ScreenID screenID)
    {
        BuyHelper buyHelper = null;
        // Create returns null until Init has supplied a profile.
        if (_playerProfile != null)
        {
            buyHelper = new BuyHelper(screenID, _playerProfile, _currencyItemList, _buyConfirmationTextId, _buyConfirmationGenericTextId, _buyConfirmationTitleTextId, _remotePurchaseSuccessfulTextId, _remotePurchaseSuccessfulTitleTextId, _remotePurchaseFailTextId, _remotePurchaseFailTitleTextId, _softCurrencyNeededTextId, _hardCurrencyNeededTextId, _currencySugestionTitleTextId, _currencySugestionTextId, _yes, _no, _infoPopupTime, _softCurrencyIcon, _hardCurrencyIcon);
        }
        return buyHelper;
    }
}
