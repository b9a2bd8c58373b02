/*
 * Controls which text labels a store button card shows and what they say. Every Setup overload
 * first hides all the labels through HideComponents and then turns on only the ones its case
 * needs. When the value is above zero, the title and value are shown. Otherwise only the subtitle
 * is shown. PlayBuyAnimation and StopBuyAnimation pass through to the optional buy effect.
 */
using UnityEngine;

public class ButtonCard : MonoBehaviour {

	public SpriteText _lblTitle;
	public SpriteText _lblSubTitle;
	public SpriteText _lblValue;
	public SpriteText _lblOldValue;
	public BuyEffectController _buyEffect;

	/// <summary>
	/// Starts the card blank, so nothing shows until one of the Setup overloads runs.
	/// </summary>
	public void Awake() {
		HideComponents();
	}

	// Hide all the fields in the card
	public void HideComponents() {
		if (_lblTitle != null)
			_lblTitle.renderer.enabled = false;
		if (_lblSubTitle != null)
			_lblSubTitle.renderer.enabled = false;
        if (_lblValue != null)
            _lblValue.renderer.enabled = false;
		// The old value is hidden by deactivating its whole object tree rather than only its
		// renderer. Setup reactivates the same way.
		if (_lblOldValue != null)
			_lblOldValue.gameObject.SetActiveRecursively(false);
	}

	// Setup the card with Title + Value + Old Value
	public void Setup(bool isHc, int val, int valOld) {
		// Resetting first keeps labels from an earlier Setup call from staying visible.
		HideComponents();
        if (_lblValue != null) {
    		// Example: val = 0 shows only the subtitle, and the value text is left unchanged but
    		// hidden.
    		if (val > 0) {
                if (_lblTitle != null)
    			    _lblTitle.renderer.enabled = true;
    			// The isHc flag chooses the prefix character: "<" when true, ">" when false.
    			if (isHc) {
                    _lblValue.Text = "<" + val.ToString();
    			}
    			else {
                    _lblValue.Text = ">" + val.ToString();
    			}
    			_lblValue.renderer.enabled = true;

    			if (isHc) { 
					_lblOldValue.Text = "<" + valOld.ToString();
				}
				else {
					_lblOldValue.Text = ">" + valOld.ToString();
				}
				_lblOldValue.gameObject.SetActiveRecursively(true);
			}
			else {
                if (_lblSubTitle != null)
    				_lblSubTitle.renderer.enabled = true;
			}
        }
	}

	// Setup the card with Title + Value
	public void Setup(bool isHc, int val) {
		HideComponents();
		if (_lblValue != null) {
    		if (val > 0) {
                if (_lblTitle != null)
                    _lblTitle.renderer.enabled = true;
    			if (isHc) {
					_lblValue.Text = "<" + val.ToString();
    			}
    			else {
                    _lblValue.Text = ">" + val.ToString();
    			}
                _lblValue.renderer.enabled = true;
			}
			else {
                if (_lblSubTitle != null)
    				_lblSubTitle.renderer.enabled = true;
			}
		}
	}

	/// <summary>
	/// The given text replaces the title, and every other label stays hidden.
	/// </summary>
	public void Setup(string text) {
		HideComponents();
        if (_lblTitle != null) {
			_lblTitle.Text = text;
            _lblTitle.renderer.enabled = true;
		}
	}

    /// <summary>
    /// Shows the title with whatever text it already holds, with no price.
    /// </summary>
    public void Setup() {
        HideComponents();
        if (_lblTitle != null)
            _lblTitle.renderer.enabled = true;
    }

    public void PlayBuyAnimation() {
        if (_buyEffect != null)
            _buyEffect.PlayEffect();
    }

    public void StopBuyAnimation() {
        if (_buyEffect != null) {
            _buyEffect.StopEffect();
        }
    }
}
