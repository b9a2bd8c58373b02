/*
 * Shows the special-attack meter: a fill bar with a level number, one active GameObject per level,
 * level-coloured text, an optional glow and a focus and blink effect on level-up. setBarValues is
 * the entry point: it stores the amounts, swaps level objects through triggerNewLevel when the
 * level changes, colours the number and sets the fill fraction. Update rewrites the shown level
 * number only on frames where the level differs from the previous frame's. restoreState brings the
 * active level object back in line with _barLevel, and setEnableButton dims or restores the bar.
 */
using UnityEngine;


public class SpecialAttackButtonController : MonoBehaviour 
{

    public GameObject _focusObject;
    public GameObject _blinkObject;
    /// <summary>
    /// One object per level, indexed directly by level number starting at 0.
    /// </summary>
    public GameObject[] _barLevels;
    /// <summary>
    /// Indexed by level minus one, with level 0 sharing index 0 with level 1.
    /// </summary>
    public Color[] _TextLevelColors;
    public GameObject _progressBarObject;
    public GameObject _progressBarNumberObject;
    public GameObject _focusInSprite;

    /// <summary>
    /// Indexed by level minus one; level 0 has no glow entry.
    /// </summary>
    public GameObject[] _glow;

    private UIProgressBar _progressBar;
    private SpriteText _progressBarNumber;

    private float _barMaxAmount;
    private float _barCurrentAmount;

	private int _previousBarLevel;
    private int _barLevel;

    private bool _hiddenFocus;

    private void Awake()
    {
        _barMaxAmount = 0.0f;
        _barCurrentAmount = 0.0f;

        _progressBarNumber = _progressBarNumberObject.GetComponent<SpriteText>();

        // Starts at 1, so the level-0 object keeps whatever active state it has in the scene.
        for (int level = 1; level < _barLevels.Length; level++)
        {
            _barLevels[level].SetActiveRecursively(false);
        }

        _progressBar = _progressBarObject.GetComponent<UIProgressBar>();
        _progressBar.Value = 0.0f;
        _barLevel = 0;
        _progressBarNumber.Text = _barLevel.ToString();

        _hiddenFocus = true;
        _blinkObject.GetComponent<Renderer>().enabled = false;
        _focusInSprite.GetComponent<Renderer>().enabled = false;
    }

    private void Start()
    {
    }

    void Update()
    {
		if(_previousBarLevel != _barLevel)
        	_progressBarNumber.Text = _barLevel.ToString();
		
		_previousBarLevel = _barLevel;
    }

    public void restoreState()
    {
        for (int level = 0; level < _barLevels.Length; level++)
        {
            _barLevels[level].SetActiveRecursively(false);
        }
        // Afterwards only the object for the current level is active.
        _barLevels[_barLevel].SetActiveRecursively(true);

        //Need to be careful here, because if we restore the state during the
        //activation animation (first activation of special) we might turn it off.
        if (_hiddenFocus)
        {
            _blinkObject.GetComponent<Renderer>().enabled = false;
            _focusInSprite.GetComponent<Renderer>().enabled = false;
        }
    }

    public void setEnableButton(bool enabled)
    {
        if(enabled)
        {
            Color c = _progressBar.color;
            c.a = 1.0f;
            _progressBar.SetColor(c);

            c = _progressBarNumber.Color;
            c.a = 1.0f;
            _progressBarNumber.SetColor(c);
        }
        else
        {
            Color c = _progressBar.color;
            c.a = 0.5f;
            _progressBar.SetColor(c);

            c = _progressBarNumber.Color;
            c.a = 0.5f;
            _progressBarNumber.SetColor(c);
        }
    }

    public void triggerNewLevel(int newLevel, bool lvlUp)
    {
        // While the object is inactive nothing is swapped, but setBarValues still updates
        // _barLevel, so a later restoreState can activate the right level object.
        if (gameObject.active)
        {
            _barLevels[_barLevel].SetActiveRecursively(false);
            _barLevels[newLevel].SetActiveRecursively(true);

			PackedSprite packedSprite = (PackedSprite)_progressBar.filledLayers[0]; 
			// Levels 0 and 1 both play animation 0, and level 3 plays animation 2.
			int animIndex = newLevel;
			if(animIndex > 0)
				animIndex--;
				
			packedSprite.PlayAnim(animIndex);

            if (lvlUp)
            {
                _hiddenFocus = true;
                _blinkObject.GetComponent<Renderer>().enabled = true;
                _focusInSprite.GetComponent<Renderer>().enabled = true;

                Animation[] anim = _focusObject.GetComponentsInChildren<Animation>();
                for (int i = 0; i < anim.Length; ++i)
                {
                    anim[i].Play();
                }
            }
        }
    }

    public void setBarValues(float currentAmount, float maxAmount, int barLevel)
    {
        _barCurrentAmount = currentAmount;
        _barMaxAmount = maxAmount;

        if (_barLevel != barLevel)
        {
            if (_barLevel < barLevel)
            {
                // Called before _barLevel is overwritten, so triggerNewLevel can still deactivate
                // the old level's object; a rise also triggers the focus effect.
                triggerNewLevel(barLevel, true);
            }
            else
            {
                triggerNewLevel(barLevel, false);
            }
        }
        _barLevel = barLevel;

		int index = _barLevel;
		if(index > 0) index--;
		
		_progressBarNumberObject.GetComponent<SpriteText>().color = _TextLevelColors[index];
		
        // For example, 30 out of 120 gives a fill of 0.25.
        _progressBar.Value = _barCurrentAmount / _barMaxAmount;
    }
    public void EnableSpecialGlow(bool enabled){

        if (_barLevel > 0)
        {
            // EnableSpecialGlow toggles the glow for the current level only, at index level minus
            // one.
            _glow[_barLevel - 1].SetActiveRecursively(enabled);
        }

    }
}
