/*
 * Plays pooled hit effects (scratch, attack, combo, critical, special) and a single leech effect
 * for the player's attacks. Init builds a fixed-size GenericEffect pool for each kind and turns
 * effects on. Each attack call takes a free or reused pool entry and starts it, either at a given
 * point or at the transform produced by EventXformSpawner. Update animates every entry each frame.
 * Enable(false) and Restart hide all pooled effects, and the attack calls are ignored before Init
 * or while disabled.
 */
using UnityEngine;

public class PlayerEffectsController : MonoBehaviour, IPlayerEffectsController 
{
    /// <summary>
    /// Pool sizes: at most this many effects of each kind run at once, and a further request reuses
    /// a running entry.
    /// </summary>
    public const int MAX_SCRATCH_EFFECTS        = 2;
    public const int MAX_ATTACK_EFFECTS         = 2;
    public const int MAX_LAST_ATTACK_EFFECTS    = 1;
    public const int MAX_CRITICAL_ATTACK_EFFECTS= 2;
    public const int MAX_SPECIAL_ATTACK_EFFECTS = 1;

    public GameObject   _scratchEffect;
    public GameObject   _attackEffect;
    public GameObject   _comboEffect;
    public GameObject   _criticalAttackEffect;
    public GameObject   _specialAttackEffect;

    public Vector3      _spawnOffSet;
    public Vector3      _spawnOffSetDrain;
    public Transform    _spawnPosition;
    public Transform    _spawnPositionDrain;
    public Transform    _spawnPositionSpecialAttackCenter;
    public Transform    _spawnPositionSpecialAttackLeft;
    public Transform    _spawnPositionSpecialAttackRight;
    /// <summary>
    /// Each time is passed to the GenericEffect constructor for its kind in Init.
    /// </summary>
    public float        _scratchAnimationTime = 0.4f;
    public float        _attackAnimationTime = 0.4f;
    public float        _lastAttackAnimationTime = 0.6f;
    public float        _criticalAttackAnimationTime = 0.4f;
    public float        _specialAttackAnimationTime = 0.4f;
    
    private GenericEffect[] _scratchEffectsPool;
    private GenericEffect[] _attackEffectsPool;
    private GenericEffect[] _lastAttackEffectsPool;
    private GenericEffect[] _criticalAttackEffectsPool;
    private GenericEffect[] _specialAttackEffectsPool;

    
    //Leech Effect
    private GameObject      _leechEffectGo;
    private ParticleSystem[] _leechEffect;
    /// <summary>
    /// False until Init runs and cleared by Enable(false); the attack methods do nothing while it
    /// is false.
    /// </summary>
    private bool            _enable;

    /// <summary>
    /// EventXformSpawner turns a spawn transform and an offset into the transform that effects
    /// start from; without a listener both getters return null.
    /// </summary>
    public delegate Transform XformSpawner(Transform spawner, Vector3 offSet);
    public delegate float EffectAngle();

    public XformSpawner EventXformSpawner;
    public EffectAngle EventEffectAngle;

    public Transform GetSpawnPosition()
    {
        // A listener must be set before the direction-based attack overloads run, since they read
        // .position from this result.
        if (EventXformSpawner != null)
            return EventXformSpawner(_spawnPosition, _spawnOffSet);
        return null;
    }

    public Transform GetSpawnDrainPosition()
    {
        if (EventXformSpawner != null)
            return EventXformSpawner(_spawnPositionDrain, _spawnOffSetDrain);
        return null;
    }

    public void Init()
    {
        _scratchEffectsPool         = new GenericEffect[MAX_SCRATCH_EFFECTS];
        _attackEffectsPool          = new GenericEffect[MAX_ATTACK_EFFECTS];
        _lastAttackEffectsPool      = new GenericEffect[MAX_LAST_ATTACK_EFFECTS];
        _criticalAttackEffectsPool  = new GenericEffect[MAX_CRITICAL_ATTACK_EFFECTS];
        _specialAttackEffectsPool   = new GenericEffect[MAX_SPECIAL_ATTACK_EFFECTS];

        for (int i = 0; i < MAX_SCRATCH_EFFECTS; i++)
        {
            _scratchEffectsPool[i] = new GenericEffect(_scratchAnimationTime, _scratchEffect);
        }


        for (int i = 0; i < MAX_ATTACK_EFFECTS; i++)
        {
            _attackEffectsPool[i] = new GenericEffect(_attackAnimationTime, _attackEffect);
        }

        for (int i = 0; i < MAX_LAST_ATTACK_EFFECTS; i++)
        {
            _lastAttackEffectsPool[i] = new GenericEffect(_lastAttackAnimationTime, _comboEffect);
        }

        for (int i = 0; i < MAX_CRITICAL_ATTACK_EFFECTS; i++)
        {
            _criticalAttackEffectsPool[i] = new GenericEffect(_criticalAttackAnimationTime, _criticalAttackEffect);
        }

        for (int i = 0; i < MAX_SPECIAL_ATTACK_EFFECTS; i++)
        {
            _specialAttackEffectsPool[i] = new GenericEffect(_specialAttackAnimationTime, _specialAttackEffect);
        }

		_enable = true;
    }

    public void RotateEffectsPosition(float angle, Transform enemyTransform)
    {
		// RotateAround moves the transforms themselves, so rotations add up: two calls with 30
		// leave the anchors 60 degrees around the enemy's position, about world up.
		_spawnPositionSpecialAttackCenter.RotateAround(enemyTransform.position, Vector3.up, angle);
		_spawnPositionSpecialAttackLeft.RotateAround(enemyTransform.position, Vector3.up, angle);
		_spawnPositionSpecialAttackRight.RotateAround(enemyTransform.position, Vector3.up, angle);
    }

    void Update()
    {
        // Init must have run before the first Update, as these loops index the pools it creates.
        for (int i = 0; i < MAX_SCRATCH_EFFECTS; i++)
        {
            _scratchEffectsPool[i].Animate();
        }

        for (int i = 0; i < MAX_ATTACK_EFFECTS; i++)
        {
            _attackEffectsPool[i].Animate();
        }

        for (int i = 0; i < MAX_LAST_ATTACK_EFFECTS; i++)
        {
            _lastAttackEffectsPool[i].Animate();
        }

        for (int i = 0; i < MAX_CRITICAL_ATTACK_EFFECTS; i++)
        {
            _criticalAttackEffectsPool[i].Animate();
        }

        for (int i = 0; i < MAX_SPECIAL_ATTACK_EFFECTS; i++)
        {
            _specialAttackEffectsPool[i].Animate();
        }
    }

    public void Scratch(float angle, CombatEnums.Direction direction)
    {
		if(_enable)
		{
        	GetAvailableEffect(_scratchEffectsPool).Start(angle, GetSpawnPosition().position);
		}
    }

    public void Attack(float angle, CombatEnums.Direction direction)
    {
		if(_enable)
		{
        	GetAvailableEffect(_attackEffectsPool).Start(angle, GetSpawnPosition().position);
		}
    }

    public void LastAttack(float angle, CombatEnums.Direction direction)
    {
		if(_enable)
		{
        	GetAvailableEffect(_lastAttackEffectsPool).Start(angle, GetSpawnPosition().position);
		}
    }

    public void CriticalAttack(float angle, CombatEnums.Direction direction)
    {
		if(_enable)
		{
        	GetAvailableEffect(_criticalAttackEffectsPool).Start(angle, GetSpawnPosition().position);
		}
    }

    public void SpecialAttackDamage(float angle, CombatEnums.SpecialCameraPosition specialCameraPosition)
    {
		if(_enable)
		{
	        // Picks the anchor by camera side; any other SpecialCameraPosition value starts
	        // nothing.
	        switch (specialCameraPosition)
	        {
	            case CombatEnums.SpecialCameraPosition.Left:
	                GetAvailableEffect(_specialAttackEffectsPool).Start(angle, _spawnPositionSpecialAttackLeft.position);
	                break;
	            case CombatEnums.SpecialCameraPosition.Right:
	                GetAvailableEffect(_specialAttackEffectsPool).Start(angle, _spawnPositionSpecialAttackRight.position);
	                break;
	            case CombatEnums.SpecialCameraPosition.Center:
	                GetAvailableEffect(_specialAttackEffectsPool).Start(angle, _spawnPositionSpecialAttackCenter.position);
	                break;
	        }
		}
    }


    /// <summary>
    /// These overloads start the effect at the given point instead of at the spawn transform.
    /// </summary>
    public void Scratch(float angle, Vector3 position)
    {
		if(_enable)
		{
        	GetAvailableEffect(_scratchEffectsPool).Start(angle, position);
		}
    }

    public void Attack(float angle, Vector3 position)
    {
		if(_enable)
		{
        	GetAvailableEffect(_attackEffectsPool).Start(angle, position);
		}
    }

    public void LastAttack(float angle, Vector3 position)
    {
		if(_enable)
		{
        	GetAvailableEffect(_lastAttackEffectsPool).Start(angle, position);
		}
    }

    public void CriticalAttack(float angle, Vector3 position)
    {
		if(_enable)
		{
        	GetAvailableEffect(_criticalAttackEffectsPool).Start(angle, position);
		}
    }

    /// <summary>
    /// Returns the first finished entry. If none is finished, it returns the entry with the
    /// greatest TimeStamp, keeping the earlier index on ties; for example, running entries with
    /// stamps 3 and 5 give index 1. The pools are never empty, since their sizes are positive
    /// constants.
    /// </summary>
    GenericEffect GetAvailableEffect(GenericEffect[] effectsPool)
    {
        int lowestTimeStampEffectIdx = 0;

        for (int i = 0; i < effectsPool.Length; i++)
        {
            if (effectsPool[i].Finished())
                return effectsPool[i];

            if (effectsPool[i].TimeStamp > effectsPool[lowestTimeStampEffectIdx].TimeStamp)
                lowestTimeStampEffectIdx = i;
        }

        return effectsPool[lowestTimeStampEffectIdx];
    }

    public void Restart()
    {
        // Hides every pooled entry of every kind.
        for (int i = 0; i < MAX_SCRATCH_EFFECTS; i++)
        {
            _scratchEffectsPool[i].Hide();
        }


        for (int i = 0; i < MAX_ATTACK_EFFECTS; i++)
        {
            _attackEffectsPool[i].Hide();
        }

        for (int i = 0; i < MAX_LAST_ATTACK_EFFECTS; i++)
        {
            _lastAttackEffectsPool[i].Hide();
        }

        for (int i = 0; i < MAX_CRITICAL_ATTACK_EFFECTS; i++)
        {
            _criticalAttackEffectsPool[i].Hide();
        }

        for (int i = 0; i < MAX_SPECIAL_ATTACK_EFFECTS; i++)
        {
            _specialAttackEffectsPool[i].Hide();
        }
    }

    public void Drain(float angle, GameObject leechEffect, AudioClip sfx)
    {
        // Only one leech effect exists at a time: the previous instance is destroyed before a new
        // one is made.
        if (_leechEffectGo != null)
        {
            Destroy(_leechEffectGo);
        }

        _leechEffectGo = Instantiate(leechEffect) as GameObject;
        // Parented to the drain spawn transform and zeroed, so it follows that point. If there is
        // no listener, the parent becomes null and the effect sits at the world origin.
        _leechEffectGo.transform.parent = GetSpawnDrainPosition();
        _leechEffectGo.transform.localPosition = Vector3.zero;
        Vector3 rotation = new Vector3(_leechEffectGo.transform.rotation.x, _leechEffectGo.transform.rotation.y + angle, _leechEffectGo.transform.rotation.z);
        _leechEffectGo.transform.Rotate(rotation);

        // GetComponentsInChildren includes the root object, so a particle system on the prefab
        // root is played too.
        _leechEffect = _leechEffectGo.transform.GetComponentsInChildren<ParticleSystem>();

        for (int i = 0; i < _leechEffect.Length; i++)
        {
            _leechEffect[i].Play();
        }

        SoundManager.Instance.PlaySoundEffect(sfx);
    }

    public void Enable(bool enable)
    {
		_enable = enable;

		// Disabling also hides running pooled effects; enabling again shows nothing until the next
		// attack call.
		if(!enable)
		{
			Restart();
		}
    }

}
