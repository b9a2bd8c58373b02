/*
 * Drives a two-layer health bar: a front bar (the UIProgressBar on this object) and a back bar
 * (the one on _yellowBar). ChangeLife, Leech and Bleed record hit points, set targets and raise
 * flags, and Update then animates one layer toward the other each frame. Damage moves the front
 * bar at once and lets the back bar slide down after it. Healing and leeching move the back bar at
 * once and let the front bar grow up to it. Awake must run first, since it fetches both bars and
 * the effects controller that every other method uses.
 */
using System;
using UnityEngine;

public class LifeBar : MonoBehaviour
{
    public GameObject _yellowBar;
    public GameObject _textFeedBack;
    public GameObject _bigTextFeedBack;
    /// <summary>
    /// Multiplies the per-frame growth of the front bar in both the healing and the leech
    /// animation.
    /// </summary>
    public float _healingBarFactor = 1f;
    public bool _blink = true;
    public bool _useDangerColor = false;
    public Color _currentColor;
    public Color _mainColor;
    public Color _colorToFlashNormal;
    /// <summary>
    /// Ratios above _dangerRatioHigh and at or below this value form the low-danger band; if
    /// _dangerRatioHigh is not below this value, that band is empty.
    /// </summary>
    public float _dangerRatioLow = 0.5f;
    public Color _lowDangerColor;
    public Color _colorToFlashLow;
    public float _dangerRatioHigh = 0.2f;
    public Color _highDangerColor;
    public Color _colorToFlashHigh;
    /// <summary>
    /// Seconds between colour toggles of the warning blink: this one in the low-danger band,
    /// _blinkTimmer2 in the high-danger band.
    /// </summary>
    public float _blinkTimmer1 = 0.3f;
    public float _blinkTimmer2 = 0.1f;
    /// <summary>
    /// Bar fraction per second added to the front bar while leeching, times _healingBarFactor; at
    /// 0.001 and factor 1, closing a gap of 0.1 takes 100 seconds.
    /// </summary>
    public float _leechSpeed = 0.001f;
    public Color _backBarColor;
    public Color _backgroundLeechColor;
    /// <summary>
    /// Seconds between colour toggles of the damage pulse, which lasts _totalAnimationTime seconds
    /// in all.
    /// </summary>
    public float _animationToggleSwitch = 0.1f;
    public float _totalAnimationTime = 1f;
    public bool _warningBlink = false;
    public bool _flipText = false;

    private UIProgressBar _myBar;
    private UIProgressBar _myYellowBar;
    /// <summary>
    /// Hit points from the last call, used to tell damage from healing by the sign of the change.
    /// </summary>
    private float _amountOfLife;
    private bool _isHealing = false;
    private bool _isLeeching = false;
    private float _barRatio;
    /// <summary>
    /// Bar fraction of the last change; the drain speed is 0.7/0.3 times this per second, so a gap
    /// of any size closes in about 0.43 s.
    /// </summary>
    private float _timeWrapFactor;
    private float _animationToggleTimmer;
    private float _animationElapsedTime;
    private bool _animatePulse = false;
    private bool _isBleeding = false;
    /// <summary>
    /// Set by Bleed; Update turns it into _isBleeding once the back bar has drained below the front
    /// bar.
    /// </summary>
    private bool _startBleeding = false;
    private float _bleedTime;
    private float _bleedDamage = 10f;
    private float _bleedingFactor;
    private float _maxHitPoints;
    private int _cyclesNumber;
    private GameObject _bleedEffectPrefab;
    private AudioClip _bleedEffectSfx;
    private SpriteText _bleedLifeNumber;
    /// <summary>
    /// Callback handed to Bleed, invoked with each bleed cycle's damage, cleared by FinishBleed.
    /// </summary>
    private Action<float> EventApplyDamage;
    private IGeneralEffectsController _effectsController;

    public IGeneralEffectsController EffectsController {
        get { return _effectsController; }
    }
    
    public void Awake ()
    {
        // This object must carry a UIProgressBar, and the scene must hold an object named
        // "GeneralEffectsController" for the lookup below.
        _myBar = GetComponent<UIProgressBar>();
        _myBar.Value = 1f; // Bar starts on full length
        _myBar.SetColor(_mainColor); // Starts with full color
        _currentColor = _mainColor;
        
        _myYellowBar = _yellowBar.GetComponent<UIProgressBar>();
        // Bar starts on full length
        _myYellowBar.Value = 1f;
        _myYellowBar.SetColor(_backBarColor); // Backbar Color
        
        _effectsController = GameObject.Find("GeneralEffectsController").GetComponent<GeneralEffectsController>();
    }

    /// <summary>
    /// Only the stored hit points are reset; the bars keep their values, which setFullLife refills.
    /// </summary>
    public void ResetLifeBar(float maxHitPoints)
    {
        // Reset life bar and fill it with full life
        _amountOfLife = maxHitPoints;
    }

    /// <summary>
    /// Example: stored life 100, new 70, max 100, front bar full: the change is 30 (damage), target
    /// 0.7, difference 0.3; the pulse starts, "-30" appears in red, the front bar jumps to 0.7 and
    /// Update drains the back bar after it.
    /// </summary>
    public void ChangeLife(float currentHitPoints, float maxHitPoints, bool useBigTextFeedback)
    {
        // Flag Damaging or Healing
        var healthPointsUpdate = _amountOfLife - currentHitPoints;
        bool isStamina = tag == "Stamina" ? true : false;
        // Once set, the healing flag survives later damage until the front bar has caught up with
        // the back bar; a stamina bar clears it on any non-gain.
        if (healthPointsUpdate < 0) {
            // LifeBar is Healing
            _isHealing = true;
        }
        else if (_isHealing && _myBar.Value >= _myYellowBar.Value || isStamina){ 
            // Healing has finished
            _isHealing = false;
        }
        
        // Calculate the amount of bar that has been changed
        var targetBarValue = currentHitPoints / maxHitPoints;
        var barDifference = 0f;
        // While healing, the back bar is the layer that jumps, so the difference is measured from
        // it.
        if (_isHealing) {
            barDifference = _myYellowBar.Value - targetBarValue;   
        }
        else {
            barDifference = _myBar.Value - targetBarValue;   
        }
        
        _amountOfLife = currentHitPoints;

        // Runs for damage, or for a further heal during healing, where the difference is negative.
        if(barDifference > 0 || (barDifference < 0 && _isHealing)) {
            
            if (!_isHealing) {
                // Start Blinking
                _animationElapsedTime = 0f; // reset timmer
                _animatePulse = true;
            }
            
            if(_myBar.renderer.enabled) {
                // For a stamina bar, text appears only for losses.
                if (healthPointsUpdate > 0 || isStamina == false) {
                    GameObject textFeedback;
                    if (useBigTextFeedback) {
                        textFeedback = (GameObject) Instantiate(_bigTextFeedBack, Vector3.zero, Quaternion.identity);    
                    }
                    else {
                        textFeedback = (GameObject) Instantiate(_textFeedBack, Vector3.zero, Quaternion.identity);    
                    }
                    textFeedback.transform.parent = gameObject.transform;
                    textFeedback.transform.localPosition = Vector3.zero;
                    textFeedback.transform.localRotation = Quaternion.identity;
                    if (_flipText) {
                        textFeedback.transform.Rotate(0, 0, 180);        
                    } 

                    float amount = healthPointsUpdate;
                    // Feedback is negative, so it is Healing
                    if (amount <= 0) {
                        textFeedback.transform.localPosition = (_myYellowBar.GetVertices()[2] + _myYellowBar.GetVertices()[3]) / 2;
                        amount *= -1;
                        // The int cast truncates, so a gain of 12.7 shows "+12".
                        textFeedback.GetComponentInChildren<TextFeedback>().SetText("+" + (int)amount);
                        var _text = textFeedback.GetComponentInChildren<TextFeedback>();
                        _text.GetComponent<SpriteText>().Color = Color.blue;
                    }
                    else {
                        // During healing the front bar lags behind, so damage text is anchored to
                        // the back bar's edge instead.
                        if (_isHealing) {
                            textFeedback.transform.localPosition = (_myYellowBar.GetVertices()[2] + _myYellowBar.GetVertices()[3]) / 2;
                        }
                        else {
                            textFeedback.transform.localPosition = (_myBar.GetVertices()[2] + _myBar.GetVertices()[3]) / 2;
                        }
                        textFeedback.GetComponentInChildren<TextFeedback>().SetText("-" + ((int)amount).ToString());
                        var _text = textFeedback.GetComponentInChildren<TextFeedback>();
                        _text.GetComponent<SpriteText>().Color = Color.red;
                    }
                    textFeedback.GetComponentInChildren<TextFeedback>().Show();
                    // The scene must hold an object tagged "UICamera".
                    textFeedback.GetComponentInChildren<SpriteText>().renderCamera = GameObject.FindGameObjectWithTag("UICamera").GetComponent<Camera>();
                }
            }
            _timeWrapFactor = barDifference;
        }

        // A stamina bar always moves its front bar directly and never uses the back bar as a heal
        // target.
        if(_isHealing && !isStamina) {
            _myYellowBar.Value = targetBarValue;   
        }
        else {
            _myBar.Value = targetBarValue;   
        }         
        
        _barRatio = currentHitPoints / maxHitPoints;

        // With limits 0.5 and 0.2: ratio 0.6 gives the main colour, 0.35 the low-danger colour and
        // 0.1 the high-danger colour; without _useDangerColor a ratio at or below 0.5 keeps the
        // previous colour.
        if(_barRatio > _dangerRatioLow) {
            _currentColor = _mainColor;
        }
        if(_useDangerColor) {
            if(_barRatio > _dangerRatioHigh && _barRatio <= _dangerRatioLow) {
                _currentColor = _lowDangerColor;
            }
            else if(_barRatio <= _dangerRatioHigh) {
                _currentColor = _highDangerColor;
            }
        }        
        
        _myBar.SetColor(_currentColor);
    }

    /// <summary>
    /// Acts only when hit points rose; the player object must carry a PlayerController, and no
    /// drain effect is spawned in the "PlayerStateSpecialAttack" state.
    /// </summary>
    public void Leech (float currentHitPoints, float maxHitPoints, GameObject leechEffect, AudioClip sfx, GameObject player, GameObject enemy)
    {
        var healthPointsUpdate = currentHitPoints - _amountOfLife;
        // Flag Leec
        if (healthPointsUpdate > 0) {
            _isLeeching = true;
            // Show red bar and the right feedback text
            if (player.GetComponent<PlayerController>().GetCurrentStateName() != "PlayerStateSpecialAttack") {
                // Avoid Spawn the effect if the player is in specialatack state
                _effectsController.Drain(leechEffect, sfx); 
            }
            var targetBarValue = currentHitPoints / maxHitPoints;
            var barDifference = 0f;
            barDifference = _myYellowBar.Value - targetBarValue;
            _amountOfLife = currentHitPoints;
            _timeWrapFactor = barDifference;
            // The back bar jumps to the new value and takes the leech colour; UpdateLeech grows
            // the front bar up to it.
            _myYellowBar.Value = targetBarValue;
            _myYellowBar.SetColor(_backgroundLeechColor);

            GameObject textFeedback;
            textFeedback = (GameObject) Instantiate(_textFeedBack, Vector3.zero, Quaternion.identity);
            textFeedback.transform.parent = gameObject.transform;
            textFeedback.transform.localPosition = Vector3.zero;
            textFeedback.transform.localRotation = Quaternion.identity;

            float amount = healthPointsUpdate;
            textFeedback.transform.localPosition = (_myYellowBar.GetVertices()[2] + _myYellowBar.GetVertices()[3]) / 2;
            textFeedback.GetComponentInChildren<TextFeedback>().SetText("+" + ((int)amount).ToString());
            var _text = textFeedback.GetComponentInChildren<TextFeedback>();
            _text.GetComponent<SpriteText>().Color = Color.blue;
            textFeedback.GetComponentInChildren<TextFeedback>().Show();
            textFeedback.GetComponentInChildren<SpriteText>().renderCamera = GameObject.FindGameObjectWithTag("UICamera").GetComponent<Camera>();
   
            // _currentColor is not recomputed here; the front bar simply takes the main colour.
            _barRatio = currentHitPoints / maxHitPoints;

            _myBar.SetColor(_mainColor);
        }
    }

    /// <summary>
    /// When the front bar reaches the back bar, it is snapped level, the back bar's normal colour
    /// returns and leeching ends.
    /// </summary>
    private void UpdateLeech ()
    {
        // Leeching...
        if (_myBar.Value < _myYellowBar.Value) {
            _myBar.Value += Time.deltaTime * _leechSpeed * _healingBarFactor;   
        }     
        else if (_myBar.Value >= _myYellowBar.Value) {
            _myBar.Value = _myYellowBar.Value;
            _myYellowBar.SetColor(_backBarColor);
            _isLeeching = false;                   
        }
    }

    /// <summary>
    /// Only stores the settings; bleeding starts later in Update. _bleedingFactor is the bar
    /// fraction per cycle, e.g. 10 damage over 100 max gives 0.1.
    /// </summary>
    public void Bleed(SpriteText number, float damageOverTime, float maxHitPoints, int cyclesNumber, Action<float> applyDamage, GameObject bleedEffect, AudioClip sfx, GameObject enemy)
    {
        _startBleeding = true;
        _isBleeding = false;
        _bleedDamage = damageOverTime;
        _bleedTime = 0f;
        _cyclesNumber = cyclesNumber;
        _bleedingFactor = (damageOverTime / maxHitPoints);
        _maxHitPoints = maxHitPoints;
        _bleedLifeNumber = number;
        _bleedEffectPrefab = bleedEffect;
        _bleedEffectSfx = sfx;
        EventApplyDamage = applyDamage;
    }

    /// <summary>
    /// Each cycle lasts one second of unscaled time. Example: life 100, damage 10, max 100, 3
    /// cycles gives 90, 80, 70, then FinishBleed.
    /// </summary>
    public void UpdateBleed()
    {
        // Skipping paused frames also avoids dividing by a zero timeScale below.
        if (Time.timeScale == 0f) {
            return;
        }
        if (_isBleeding) {
            if (_bleedTime == 0f) { // first bleed cycle
                // The bar uses the untruncated value while the stored life is truncated: life 95.5
                // with damage 10 gives bar 0.855 and life 85.
                _myBar.Value = (_amountOfLife - _bleedDamage) / _maxHitPoints; //Apply the damage
                _amountOfLife = (int)(_amountOfLife - _bleedDamage);
                if (_amountOfLife < 1f) { // diminui-se em até 0, o jogador não morrer de sangramento
                    _amountOfLife = 1f;
                    // Forcing one cycle makes the bleed end at this cycle once life is pinned at
                    // 1.
                    _cyclesNumber = 1;
                }
                
                // The callback receives the full damage even when life was clamped to 1.
                RiseEventApplyDamage(_bleedDamage);
                _bleedLifeNumber.Text = ((int)_amountOfLife).ToString();
                UpdateBleedFeedBack();
            }

            _bleedTime += (Time.deltaTime/Time.timeScale);
            if (_bleedTime >= 1f) {
                _bleedTime = 0f; 
                _myYellowBar.Value = _myBar.Value;
                // Each completed second uses one cycle, and FinishBleed runs when the count
                // reaches zero.
                if ((_cyclesNumber -= 1) == 0) {
                    FinishBleed();
                }
            }
            else {
                _myYellowBar.Value -= (Time.deltaTime/Time.timeScale)*_bleedingFactor;
            }
        }
    }
    
    /// <summary>
    /// Stops the effect and drops the callback; _startBleeding is left as it is.
    /// </summary>
    public void FinishBleed ()
    {
        _isBleeding = false;
        _effectsController.StopBleed();
        EventApplyDamage = null;
    }
    
    /// <summary>
    /// Shows the bleed damage as red text anchored to the front bar, like ChangeLife's damage text.
    /// </summary>
    private void UpdateBleedFeedBack()
    {
        var textFeedback = (GameObject) Instantiate(_textFeedBack, Vector3.zero, Quaternion.identity);
        textFeedback.transform.parent = gameObject.transform;
        textFeedback.transform.localPosition = Vector3.zero;
        textFeedback.transform.localRotation = Quaternion.identity;
        if (_flipText) {
            textFeedback.transform.Rotate(0, 0, 180);        
        } 

        textFeedback.transform.localPosition = (_myBar.GetVertices()[2] + _myBar.GetVertices()[3]) / 2;
        textFeedback.GetComponentInChildren<TextFeedback>().SetText("-" + ((int)_bleedDamage).ToString());
        var _text = textFeedback.GetComponentInChildren<TextFeedback>();
        _text.GetComponent<SpriteText>().Color = Color.red;

        textFeedback.GetComponentInChildren<TextFeedback>().Show();
        textFeedback.GetComponentInChildren<SpriteText>().renderCamera = GameObject.FindGameObjectWithTag("UICamera").GetComponent<Camera>();
    }
    
    private void RiseEventApplyDamage(float damage)
    {
        if (EventApplyDamage != null) {
            EventApplyDamage(damage);
        }
    }
    
    // Update is called once per frame
    public void Update ()
    {
        bool isStamina = tag == "Stamina" ? true : false;
        
        if (_isBleeding && !isStamina) {
            UpdateBleed();
        }
        else if (_isLeeching && !isStamina) {
            UpdateLeech();
        }
        else if (_isHealing && !isStamina) {
            if (_myBar.Value < _myYellowBar.Value) {
                // Heal speed is 1/30 of the bar per second times the factor, so a gap of 0.3
                // closes in 9 seconds at factor 1.
                _myBar.Value += Time.deltaTime / 30 * _healingBarFactor;   
            }     
            else if (_myBar.Value >= _myYellowBar.Value) {
                // Works as a security, cuz sometimes 'currentHitPoints / maxHitPoints'
                // it's a fractional number and doesn't reach 1 in floating point
                if (_myBar.Value > _myYellowBar.Value) { 
                    _myBar.Value = _myYellowBar.Value;
                }
                _isHealing = false;                    
            }
        }
        else {
            if (_myYellowBar.Value > _myBar.Value){
                _myYellowBar.Value -= 0.7f*(Time.deltaTime / .3f)*_timeWrapFactor;
            }
            else if(_myYellowBar.Value < _myBar.Value) {
                // The back bar never stays below the front bar; this snap is also the point where
                // a pending bleed begins.
                _myYellowBar.Value = _myBar.Value;
                if (_startBleeding) {
                    _startBleeding = false;
                    _isBleeding = true;
                    _effectsController.Bleed(_bleedEffectPrefab, _bleedEffectSfx);
                }
            }
        }
        
        // Pulse Animation Toggle Color
        if (_animatePulse && _blink) {
            _animationElapsedTime += Time.deltaTime;
            _animationToggleTimmer += Time.deltaTime;
            if (_animationToggleTimmer > _animationToggleSwitch) {
                _animationToggleTimmer = 0f;
                BlinkLifeBar();
            }
            if (_animationElapsedTime >= _totalAnimationTime) {
                // Apply the current color
                _myBar.SetColor(_currentColor);
                _animatePulse = false;
            }
        }

        // Blink Life when this is low
        if (_warningBlink) {
            _animationElapsedTime += Time.deltaTime;
            _animationToggleTimmer += Time.deltaTime;
            if(_barRatio > _dangerRatioHigh && _barRatio <= _dangerRatioLow) {
                if (_animationToggleTimmer > _blinkTimmer1) {
                    _animationToggleTimmer = 0f;
                    BlinkLifeBar();
                }
            }
            else if(_barRatio <= _dangerRatioHigh && _animationToggleTimmer > _blinkTimmer2) {
                _animationToggleTimmer = 0f;
                BlinkLifeBar();
            }
        }
    }

    private void BlinkLifeBar ()
    {
        // Toggles between the current colour and a flash colour picked by ratio band; at a ratio
        // of exactly _dangerRatioLow the first test wins, giving the normal flash colour.
        if (_myBar.Color == _currentColor) {
            if(_barRatio >= _dangerRatioLow) {
                _myBar.SetColor(_colorToFlashNormal);
            }
            else if(_barRatio > _dangerRatioHigh && _barRatio <= _dangerRatioLow) {
                _myBar.SetColor(_colorToFlashLow);
            }
            else if(_barRatio <= _dangerRatioHigh) {
                _myBar.SetColor(_colorToFlashHigh);
            }
        }
        else {
            _myBar.SetColor(_currentColor);
        }
    }

    /// <summary>
    /// Refills both bars only; the stored hit points are left to ResetLifeBar.
    /// </summary>
    public void setFullLife(float maxHitPoints)
    {
        _myBar.Value = 1f;
        _myYellowBar.Value = 1f;
    }
}
