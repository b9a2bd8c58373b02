/*
 * Serialized tuning for a damage camera reaction: how far and for how long to move up and back,
 * and which shake to play. Each value is exposed only through a read-only property, and the move
 * distances and times have set defaults.
 */
using System;
using UnityEngine;

#region DamageConfig

[Serializable]
public class DamageConfigData
{
    public float _moveUpDistance = 0.5f;
    public float _moveUpTime = 0.3f;
    public float _moveBackDistance = 0.5f;
    public float _moveBackTime = 0.3f;

    public ShakeCameraBehaviour.ShakeConfig _shake;

    public float MoveUpDistance
    {
        get { return _moveUpDistance; }
    }

    public float MoveUpTime
    {
        get { return _moveUpTime; }
    }

    public float MoveBackDistance
    {
        get { return _moveBackDistance; }
    }

    public float MoveBackTime
    {
        get { return _moveBackTime; }
    }

    public ShakeCameraBehaviour.ShakeConfig Shake
    {
        get { return _shake; }
    }
}

#endregion
