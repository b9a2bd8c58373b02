/*
 * Shows a promotional banner whose image and tap target come from a WelcomeBackManager, falling
 * back to the texture, web link, item and store category set in the inspector when the image
 * cannot be fetched. Init must run before Start so UpdateValues can read the manager. A tap opens
 * the web link, otherwise raises the item or category event, and does nothing until some image is
 * in place.
 */
using System;
using System.Collections;
using UnityEngine;

public class DynamicBanner : MonoBehaviour
{
    public SimpleSprite _displayImage;
    public Texture2D _fallBackTexture;
    public string _fallBackUrlWeb;
    public ItemData _fallBackItem;
    public string _fallBackStoreCategory;

    private string _urlImage;
    private string _urlWeb;
    private string _itemId;
    private string _storeCategory;
    private WelcomeBackManager _welcomeBackManager;
    private bool _imageLoaded;

    public Action<string> EventGoToItemInStore;
    public Action<string> EventGoToStoreCategory;

    public void Init(WelcomeBackManager welcomeBackManager)
    {
        _welcomeBackManager = welcomeBackManager;
    }

    IEnumerator Start()
    {
        UpdateValues();

        // The download is tried only with an image URL and some network reachability; an error, a
        // missing texture or a skipped download all fall through to the fallbacks below.
        if (!string.IsNullOrEmpty(_urlImage) && Application.internetReachability != NetworkReachability.NotReachable)
        {
            using (WWW www = new WWW(_urlImage))
            {
                yield return www;

                if (www.error == null && www.texture != null)
                {
                    www.texture.wrapMode = TextureWrapMode.Repeat;

                    _displayImage.renderer.material.mainTexture = www.texture;
                    _displayImage.renderer.material.mainTextureScale = new Vector2(1f, 1f);
                    _imageLoaded = true;

                    // Leaving here keeps the manager's link, item and category values that belong
                    // to the downloaded image.
                    yield break;
                }
            }
        }

        _fallBackTexture.wrapMode = TextureWrapMode.Repeat;

        _displayImage.renderer.material.mainTexture = _fallBackTexture;
        _displayImage.renderer.material.mainTextureScale = new Vector2(1f, 1f);

        _urlWeb = _fallBackUrlWeb;

        // Without a fallback item, the item id read from the manager is kept.
        if (_fallBackItem != null)
        {
            _itemId = _fallBackItem.Id;
        }

        _storeCategory = _fallBackStoreCategory;
        _imageLoaded = true;
    }

    public void UpdateValues()
    {
        if (_welcomeBackManager != null)
        {
            _urlImage = _welcomeBackManager.GetImageUrl();
            _urlWeb = _welcomeBackManager.GetWebUrl();
            _itemId = _welcomeBackManager.GetItemID();
            _storeCategory = _welcomeBackManager.GetStoreCategory();
        }
        else
        {
            Debug.LogWarning("You need to initialize WelcomeBackController before call 'UpdateValues'.");
        }
    }

    public void OnOfferTap()
    {
        // Preference order is web link, then item, then store category, and a tap before any image
        // is set is ignored.
        if (_imageLoaded)
        {
            // Has a link, go to link
            if (!string.IsNullOrEmpty(_urlWeb))
            {
                Application.OpenURL(_urlWeb);
            }
            // Has an item Id, go to item in store
            else if (!string.IsNullOrEmpty(_itemId))
            {
                if (EventGoToItemInStore != null)
                {
                    EventGoToItemInStore.Invoke(_itemId);
                }
            }
            // Has a text, go to store category
            else if (!string.IsNullOrEmpty(_storeCategory))
            {
                if (EventGoToStoreCategory != null)
                {
                    EventGoToStoreCategory.Invoke(_storeCategory);
                }
            }
        }
    }
}
