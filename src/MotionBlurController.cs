/*
 * Eases the main camera's MotionBlur component in and out using two curves. Awake finds that
 * component and puts it in the Finished state. EnableMotionBlur and DisableMotionBlur pick a state
 * and zero the timer. Update then advances the timer and sets blurAmount to the chosen curve's
 * value times _blurAmount. Both requests are ignored while this behaviour is disabled, and
 * OnDisable drops the blur to zero at once.
 */
using UnityEngine;

public class MotionBlurController : MonoBehaviour 
{
    public AnimationCurve   _enableEasing;
    public AnimationCurve   _disableEasing;
    public float            _blurAmount = 0.5f;
    
    private bool            _enabled;
    private MotionBlurState _motionBlurState;
    private MotionBlur      _motionBlur;
    /// <summary>
    /// Seconds since the last enable or disable request; advanced only in the two easing states.
    /// </summary>
    private float           _motionBlurTime;

    enum MotionBlurState
    {
        EasingIn,
        Running,
        EasingOut,
        Finished
    }

    public void Awake()
    {
        _motionBlur = Camera.main.GetComponent<MotionBlur>();
        Setup();
    }

    private void Setup()
    {
        _motionBlur.enabled = false;
        _motionBlurState    = MotionBlurState.Finished;
        _motionBlurTime     = 0;
    }

    public void Restart()
    {
        Setup();
    }

    public void OnEnable()
    {
        _enabled = true;

    }

    public void OnDisable()
    {
        _enabled = false;

        // Guards against the main camera having no MotionBlur component.
        if (_motionBlur != null)
        {
            _motionBlur.blurAmount  = 0.0f;
            _motionBlurState        = MotionBlurState.Finished;
            _motionBlur.enabled     = false;
        }
    }

    public void Update()
    {
        // Running and Finished do nothing per frame, so the blur keeps its last value.
        switch (_motionBlurState)
        {
            case MotionBlurState.EasingIn:
                _motionBlurTime += Time.deltaTime;
                _motionBlur.blurAmount = _enableEasing.Evaluate(_motionBlurTime) * _blurAmount;

                // Easing in ends once the curve value reaches 1 (for a positive _blurAmount). For
                // example, with _blurAmount 0.5 and a curve value of 1.0 after 0.3 s, blur is 0.5
                // and the state becomes Running. The clamp keeps an overshooting curve from going
                // past _blurAmount.
                if (_motionBlur.blurAmount >= _blurAmount)
                {
                    _motionBlur.blurAmount  = _blurAmount;
                    _motionBlurState        = MotionBlurState.Running;
                }
                break;

            case MotionBlurState.EasingOut:
                _motionBlurTime += Time.deltaTime;
                _motionBlur.blurAmount = _disableEasing.Evaluate(_motionBlurTime) * _blurAmount;

                // Easing out ends once the curve reaches 0 or below, and blur is then reset to
                // exactly 0.
                if (_motionBlur.blurAmount <= 0)
                {
                    _motionBlur.blurAmount  = 0.0f;
                    _motionBlurState        = MotionBlurState.Finished;
                    _motionBlur.enabled     = false;
                }
                break;
        }
    }

    public void EnableMotionBlur()
    {
        if (_enabled)
        {
            _motionBlurState        = MotionBlurState.EasingIn;
            _motionBlur.enabled     = true;
            _motionBlur.blurAmount  = 0.0f;
            _motionBlurTime         = 0.0f;
        }
    }

    public void DisableMotionBlur()
    {
        if (_enabled)
        {
            _motionBlurState        = MotionBlurState.EasingOut;
            _motionBlur.enabled     = false;
            _motionBlurTime         = 0.0f;
        }
    }
}
