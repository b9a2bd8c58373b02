/*
 * Spawns enemy hit effects. Bleed creates one particle object at the position returned by
 * EventBleedSpawner, with y flattened to 0. While _bleeding is set, Update keeps that object
 * following the position, and StopBleed stops its particles and ends the following. The two
 * SpawnDefenselessAttackEffect overloads instantiate a block, dodge or common prefab, and the
 * second one picks giant variants by fight style. Both overloads skip common effects when
 * _enableCommonEffect is off.
 */
using UnityEngine;

public class EnemyEffectsController : MonoBehaviour, IEnemyEffectsController {

    public enum EffectType { None, Block, Dodge, Common };

	public GameObject _commonEffect;
	public GameObject _blocklessEffect;
	public GameObject _dodgelessEffect;

    public GameObject _giantCommonEffect;
    public GameObject _giantBlocklessEffect;
    public GameObject _giantDodgelessEffect;

	public bool _enableCommonEffect;

    bool _bleeding;

	GameObject _bleedEffectGo;
	ParticleSystem[] _bleedEffect;

    public bool EnableCommonEffect { 
        get {
            return _enableCommonEffect;
        }
    }

	/// <summary>
	/// The handler returns the transform that the bleed effect tracks; GetBleedPosition returns
	/// null when no handler is subscribed.
	/// </summary>
	public delegate Transform BleedSpawner();
	public BleedSpawner EventBleedSpawner;

    public void Init() { 
        
    }

	public Transform GetBleedPosition() {
		if (EventBleedSpawner != null) {
			return EventBleedSpawner();
		}

		return null;
	}

	/// <summary>
	/// Only one bleed object exists at a time, because the previous one is destroyed first. A
	/// handler must be subscribed, since the bleed position is read directly.
	/// </summary>
	public void Bleed(GameObject effect, AudioClip sfx){
		if (_bleedEffectGo != null) {
			Destroy(_bleedEffectGo);
		}

        SoundManager.Instance.PlaySoundEffect(sfx);

		// Keeps the bleed point's x and z but places the effect on the y = 0 plane.
		Vector3 position = new Vector3 (GetBleedPosition().position.x, 0.0f,GetBleedPosition().position.z);
		_bleedEffectGo = Instantiate(effect,position, Quaternion.identity) as GameObject;
		// The object has no parent, so its localPosition is its world position and this moves it
		// to the origin. Update moves it back under the bleed point on its next run while
		// _bleeding is true.
		_bleedEffectGo.transform.localPosition = Vector3.zero;
		_bleedEffect = _bleedEffectGo.transform.GetComponentsInChildren<ParticleSystem>();
		for(int i = 0; i < _bleedEffect.Length;i++){
			_bleedEffect[i].Play();
		}

        _bleeding = true;
	}

	/// <summary>
	/// Stops emission but keeps the object, which the next Bleed call destroys.
	/// </summary>
	public void StopBleed() {
		if (_bleedEffect != null) {
			for (int i = 0; i < _bleedEffect.Length; i++) {
				_bleedEffect[i].Stop();
			}

            _bleeding = false;
		}
	}

    /// <summary>
    /// Each frame, follows the bleed transform on x and z only, as long as bleeding is active and
    /// the handler returns a transform.
    /// </summary>
    public void Update() {
        if ((_bleeding) && (_bleedEffectGo != null) && (GetBleedPosition() != null)) {
            Vector3 position = new Vector3(GetBleedPosition().position.x, 0.0f, GetBleedPosition().position.z);
            _bleedEffectGo.transform.position = position;
        }
    }

	/// <summary>
	/// Makes the effect a child of the spawner with zero local offset, so initialPos is overridden
	/// while initialRot still sets the starting rotation. It then turns the effect 90 degrees about
	/// its local X axis.
	/// </summary>
	public void SpawnDefenselessAttackEffect(Transform spawnerPosition, Vector3 initialPos, Quaternion initialRot, EffectType type) {
        if ((type == EffectType.Common) && (!_enableCommonEffect)) {
            return;
        }

		GameObject tempEffect = null;

		switch (type) { 
			case EffectType.Block:
				tempEffect = Instantiate(_blocklessEffect, initialPos, initialRot) as GameObject;
				break;
			case EffectType.Dodge:
				tempEffect = Instantiate(_dodgelessEffect, initialPos, initialRot) as GameObject;
				break;
			case EffectType.Common:
				tempEffect = Instantiate(_commonEffect, initialPos, initialRot) as GameObject;
				break;
		}

		tempEffect.transform.parent = spawnerPosition;
        tempEffect.transform.localPosition = Vector3.zero;
		tempEffect.transform.Rotate(new Vector3(1.0f, 0.0f, 0.0f), 90.0f);
	}

    /// <summary>
    /// The Giant fight style selects the giant prefab of each type. The effect is placed at
    /// position in world space without a parent. If it has an UnbreakableEffect, that component
    /// receives spawnerPosition as its Anchor and position.y as its PosY.
    /// </summary>
    public void SpawnDefenselessAttackEffect(Transform spawnerPosition, Vector3 position, EffectType type, CombatEnums.FightStyles fightStyle) {
        if ((type == EffectType.Common) && (!_enableCommonEffect)) {
            return;
        }

        GameObject tempEffect = null;

        switch (type) {
            case EffectType.Common:
                if (fightStyle != CombatEnums.FightStyles.Giant) {
                    tempEffect = Instantiate(_commonEffect) as GameObject;
                } else {
                    tempEffect = Instantiate(_giantCommonEffect) as GameObject;
                }
                break;
            case EffectType.Block:
                if (fightStyle != CombatEnums.FightStyles.Giant) {
                    tempEffect = Instantiate(_blocklessEffect) as GameObject;
                } else {
                    tempEffect = Instantiate(_giantBlocklessEffect) as GameObject;
                }
                break;
            case EffectType.Dodge:
                if (fightStyle != CombatEnums.FightStyles.Giant) {
                    tempEffect = Instantiate(_dodgelessEffect) as GameObject;
                } else {
                    tempEffect = Instantiate(_giantDodgelessEffect) as GameObject;
                }
                break;
        }

        tempEffect.transform.position = position;

        UnbreakableEffect unbreakable = tempEffect.transform.GetComponent<UnbreakableEffect>();
        if (unbreakable != null) {
            unbreakable.Anchor = spawnerPosition;
            unbreakable.PosY = position.y;
        }
    }
}
