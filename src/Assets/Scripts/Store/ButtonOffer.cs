/*
 * Holds the inspector-set data for a promotional banner button and exposes it through read-only
 * properties. On Awake it picks the banner texture for the sprite.
 */
using UnityEngine;

public class ButtonOffer : MonoBehaviour {
	public string _promoId;
	public ItemData _promoItem;
	public string _promoCategory;
	public string _urlWeb;
	
	public UIButton _hitArea;
	public SimpleSprite _bannerSprite;
	public LocaleTexture.Textures[] _bannerTexture;

    //Used to set banner on the fly
    public Texture2D _texture;
	
	public string PromoId {
		get {
			return _promoId;
		}
	}
	
	public ItemData PromoItem {
		get {
			return _promoItem;
		}
	}

	public string PromoCategory {
		get {
			return _promoCategory;
		}
	}
	
	public string UrlWeb {
		get {
			return _urlWeb;
		}
	}
	
	public UIButton HitArea {
		get {
			return _hitArea;
		}
	}
	
	public void Awake() {
        // A directly assigned texture wins over the locale texture list. If neither is set, the
        // sprite keeps its current texture.
        if (_texture != null) {
            _bannerSprite.SetTexture(_texture);
        }
        else if (_bannerTexture != null && _bannerTexture.Length > 0) {
            _bannerSprite.SetTexture(LocaleTexture.GetTexture(_bannerTexture));
        }
	}
}
