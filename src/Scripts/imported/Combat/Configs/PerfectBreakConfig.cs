/*
 * Serializable perfect-break tuning: minimum QTE success counts as an array, a turning angle, a
 * slowdown factor and an angle tolerance, each read through a getter-only property.
 */
using UnityEngine;

[System.Serializable]
public class PerfectBreakConfig
{
    public int[] _qteMinSuccessesToActivate;

    public float _perfectBreakTurningAngle = 90.0f;

    public float _perfectBreakSlowdownFactor = 0.25f;

    public float _qteAngleTorelance = 45.0f;

    /// <summary>
    /// Returns this same array instance, so changes made through it alter the config.
    /// </summary>
    public int[] QteMinSuccessesToActivate
    {
        get
        {
            return _qteMinSuccessesToActivate;
        }
    }

    public float PerfectBreakTurningAngle
    {
        get
        {
            return _perfectBreakTurningAngle;
        }
    }

    public float PerfectBreakSlowdownFactor
    {
        get
        {
            return _perfectBreakSlowdownFactor;
        }
    }

    public float QteAngleTorelance
    {
        get
        {
            return _qteAngleTorelance;
        }
    }
}
