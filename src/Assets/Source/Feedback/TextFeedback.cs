/*
 * Runs a text popup through a show, hold and hide cycle. Show plays the attached clip forward and
 * turns the renderers on; when the clip stops, Update starts a hold timer, and after _waitTime
 * seconds it calls Hide, which plays the clip backwards and turns the renderers off once that
 * ends. Pause, Resume and HideNow let a controller freeze or cut the cycle.
 */
using UnityEngine;

public enum TextFeedbackType
{
    Victory,
    Defeat
}

[RequireComponent(typeof(AnimationUtil), typeof(Animation),typeof (SpriteText))]
public class TextFeedback : MonoBehaviour
{
    /// <summary>
    /// When set, the parent GameObject is destroyed once a hide finishes, so this object then needs
    /// a parent.
    /// </summary>
    public bool _autoDestroy;
    /// <summary>
    /// When set, renderers go off before the reverse clip, so the text vanishes at the end of the
    /// hold instead of animating out.
    /// </summary>
    public bool _forwardOnly;

    public float _waitTime = 1.0f;

    public float _hideSpeedMultiplier = 1.0f;

    AnimationUtil _animUtil;
    Renderer[] _renders;
    float _startTime;
    bool _countWaitTime;
    float _speed;
    bool _showing;
    bool _hiding;
    bool _isPaused;
    bool _isPlaying;

    /// <summary>
    /// Gathers the renderers on this object and its children, inactive ones included, and hides
    /// them so nothing shows before the first Show.
    /// </summary>
    public void Awake()
    {
        _animUtil = GetComponent<AnimationUtil>();
        _renders = GetComponentsInChildren<Renderer>(true);

        DisableRender();
    }

    public bool IsPlaying()
    {
        return _isPlaying;
    }

    void DisableRender()
    {
        renderer.enabled = false;

        foreach (var render in _renders)
        {
            render.enabled = false;
        }
    }

    void EnableRender()
    {
        renderer.enabled = true;

        foreach (var render in _renders)
        {
            render.enabled = true;
        }
    }

    public void SetText(string text)
    {
        GetComponent<SpriteText>().Text = text;
    }

    public void HideNow()
    {
        _isPlaying = false;
        _showing = false;
        _countWaitTime = false;

        _animUtil.Stop();
        DisableRender();
    }

    public void Pause()
    {
        _animUtil.Pause();
        _isPaused = true;
    }

    public void Resume()
    {
        _animUtil.Resume();
        _isPaused = false;
    }

    public void Show()
    {
        // While the forward clip runs a call does nothing; during the hold it only restarts the
        // hold timer, keeping the text up longer.
        if (!_showing)
        {
            if (!_countWaitTime)
            {
                PlayAnim(true);
                _isPlaying = true;
                _showing = true;
                EnableRender();
                _hiding = false;
            }
            else
            {
                _startTime = Time.time;
            }
        }
    }

    public void Hide()
    {
        if (!_hiding)
        {
            PlayAnim(false);
            _showing = false;
            _hiding = true;
        }
    }

    /// <summary>
    /// If the clip is already playing, its current normalized time is kept so a reversal continues
    /// from the same frame; otherwise forward starts at 0 and backward at 1. Backward speed is
    /// scaled by _hideSpeedMultiplier, so 2 gives -2.
    /// </summary>
    void PlayAnim(bool inAnim)
    {
        if (_animUtil.IsPlaying())
        {
            _animUtil.SetNormalizedTime(animation.clip, _animUtil.GetNormalizedTime(animation.clip));
        }
        else
        {
            _animUtil.SetNormalizedTime(animation.clip, inAnim ? 0.0f : 1.0f);
        }

        _speed = inAnim ? 1.0f : -1.0f * _hideSpeedMultiplier;

        _animUtil.SetSpeed(animation.clip, _speed);
        _animUtil.Play(animation.clip);
    }

    public void Update()
    {
        if (!_isPaused)
        {
            if (_showing)
            {
                // Speed is divided by Time.timeScale each frame; speed 1 with timeScale 0.5 sets
                // the clip speed to 2.
                _animUtil.SetSpeed(animation.clip, _speed/Time.timeScale);

                if (!_animUtil.IsPlaying())
                {
                    _showing = false;
                    _countWaitTime = true;
                    _startTime = Time.time;
                }
            }
            else if (_hiding)
            {
                _animUtil.SetSpeed(animation.clip, _speed/Time.timeScale);

                if (!_animUtil.IsPlaying())
                {
                    _hiding = false;
                    _isPlaying = false;
                    DisableRender();
                    
                    if (_autoDestroy)
                    {
                        Destroy(gameObject.transform.parent.gameObject);
                    }
                }
            }

            // The hold is measured on Time.time from _startTime, so time spent paused still counts
            // toward _waitTime.
            if (_countWaitTime)
            {
                float deltaTime = Time.time - _startTime;

                if (deltaTime > _waitTime)
                {
                    _countWaitTime = false;

                    if (_forwardOnly)
                    {
                        DisableRender();
                    }

                    Hide();
                }
            }
        }
    }
}
