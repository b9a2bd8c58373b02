/*
 * Makes a sprite's alpha pulse between 0.5 and 1 once UpdatePotionTimmer reports a percentage at
 * or above BounceStartPoint. Until then, or after resetAlpha, the alpha stays at 1.
 */
using UnityEngine;

public class BounceAlpha : MonoBehaviour {

    SpriteRoot _mySprite;
    float _alphaBounce;
    float _alphaAnimation;

    float _bounceStartPoint;

    bool _bouncing;
    
    public float          BounceStartPoint          { get { return _bounceStartPoint;  } set { _bounceStartPoint = value;  } }

    // Use this for initialization
	void Start ()
    {
        _mySprite = gameObject.GetComponent<SpriteRoot>();
        _alphaBounce = 1;
        _alphaAnimation = 1;
	}

    public void resetAlpha()
    {
        _bouncing = false;
        _alphaAnimation = 1;
        _alphaBounce = 1;
    }

    public void setSprite(SpriteRoot sprite)
    {
        _mySprite = sprite;
    }

    public void UpdatePotionTimmer(float percentage)
    {
        // Only ever switches pulsing on; resetAlpha is the only thing that turns it off.
        if (percentage >= _bounceStartPoint)
            _bouncing = true;
    }
	
	// Update is called once per frame
	void Update ()
    {
        //rebote
        if (_bouncing)
        {
            // Alpha moves at 2 per second, so one sweep across the 0.5 range takes about 0.25 s.
            // On a frame where it overshoots a bound, it is clamped and the direction flips
            // instead of moving.
            if (_alphaAnimation > 1)
            {
                _alphaAnimation = 1;
                _alphaBounce = -1;
            }
            else if (_alphaAnimation < 0.5f)
            {
                _alphaAnimation = 0.5f;
                _alphaBounce = 1;
            }
            else
            {
                _alphaAnimation += Time.deltaTime * _alphaBounce * 2;
            }
        }
        //set color.
        Color currentColor = _mySprite.color;
        // Written every frame, even when not pulsing, so the sprite's alpha is pinned to this
        // value.
        currentColor.a = _alphaAnimation;
        _mySprite.SetColor(currentColor);
	}
}
