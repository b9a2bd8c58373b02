/*
 * Serializable attack setup that holds one Animations set per direction, eight in all from up
 * clockwise to up-left. It also holds timings shared by every direction for the preparation,
 * execution, overshoot and blend phases, and for the moment damage is applied. A direction left
 * unassigned stays null, so its property returns null.
 */
using UnityEngine;
using System;

[Serializable]
public class PlayerAttackData
{

    public PlayerAttackData.Animations _up = null;
    public PlayerAttackData.Animations _upRight = null;
    public PlayerAttackData.Animations _right = null;
    public PlayerAttackData.Animations _downRight = null;
    public PlayerAttackData.Animations _down = null;
    public PlayerAttackData.Animations _downLeft = null;
    public PlayerAttackData.Animations _left = null;
    public PlayerAttackData.Animations _upLeft = null;
    /// <summary>
    /// These values are shared by all eight directions rather than stored per Animations set; all
    /// default to 1 except the damage time, which defaults to 0.5.
    /// </summary>
    public float _preparationTime = 1f;
    public float _executionTime = 1f;
    public float _overshootTime = 1f;
    public float _blendTime = 1f;
    public float _applyDamageTime = .5f;

    /// <summary>
    /// Clips for one direction's attack phases plus its parry and block reactions. Each clip field
    /// is paired with a hidden string id of the same role.
    /// </summary>
    [Serializable]
    public class Animations
    {
        [Late]
        public AnimationClip _animPreparation = null;

        [Late]
        public AnimationClip _animExecution = null;

        [Late]
        public AnimationClip _animOvershoot = null;

        [Late]
        public AnimationClip _animBlend = null;

        [Late]
        public AnimationClip _animParry = null;

        [Late]
        public AnimationClip _animBlock = null;

        [HideInInspector]
        public string _animPreparationId;

        [HideInInspector]
        public string _animExecutionId;

        [HideInInspector]
        public string _animOvershootId;

        [HideInInspector]
        public string _animBlendId;

        [HideInInspector]
        public string _animParryId;

        [HideInInspector]
        public string _animBlockId;

        /// <summary>
        /// Each getter passes the clip field and its matching id to AssetId.Resolve and returns
        /// whatever that call gives, so callers should use these properties rather than the raw
        /// fields.
        /// </summary>
        public AnimationClip AnimPreparation { get { return AssetId.Resolve(_animPreparation, _animPreparationId); } }
        public AnimationClip AnimExecution { get { return AssetId.Resolve(_animExecution, _animExecutionId); } }
        public AnimationClip AnimOvershoot { get { return AssetId.Resolve(_animOvershoot, _animOvershootId); } }
        public AnimationClip AnimBlend { get { return AssetId.Resolve(_animBlend, _animBlendId); } }
        public AnimationClip AnimParry { get { return AssetId.Resolve(_animParry, _animParryId); } }
        public AnimationClip AnimBlock { get { return AssetId.Resolve(_animBlock, _animBlockId); } }
    }

    public Animations Left { get { return _left; } }
    public Animations Down { get { return _down; } }
    public Animations DownLeft { get { return _downLeft; } }
    public Animations DownRight { get { return _downRight; } }
    public Animations Right { get { return _right; } }
    public Animations Up { get { return _up; } }
    public Animations UpLeft { get { return _upLeft; } }
    public Animations UpRight { get { return _upRight; } }
    public float PreparationTime { get { return _preparationTime; } }
    public float ExecutionTime { get { return _executionTime; } }
    public float OvershootTime { get { return _overshootTime; } }
    public float BlendTime { get { return _blendTime; } }
    public float ApplyDamageTime { get { return _applyDamageTime; } }
}
