/*
 * Drives the combat blood visuals. Init creates one reusable player particle instance and one
 * reusable enemy particle instance, caches their child particle systems, and looks up the HUD
 * splash, the main camera and both blood-pool effects. HitPlayer and HitEnemy then move or orient
 * those same instances toward the camera and replay their emitters on each hit. Damage forwards to
 * the HUD, and the pool methods forward to BloodPoolEffect. The _enable flag, set by Init and
 * Enable, gates hits and damage, and Enable(false) also resets the pools and the enemy particles.
 */
using UnityEngine;

public class BloodEffectsController : MonoBehaviour {

    //Particles
    public GameObject _bloodParticlePlayer;
    public GameObject _bloodParticleEnemy;

    public GameObject _bloodPoolPlayer;
    public GameObject _bloodPoolEnemy;

    public GameObject _bloodFlowHeadEmitterEnemy;
    public GameObject _bloodFlowNeckEmitterEnemy;

    public Vector3 _spawnOffSet;
    public Transform _spawnPosition;

    //Particles Instance
    GameObject _bloodParticlePlayerInstance;
    GameObject _bloodParticleEnemyInstance;

    GameObject _bloodFlowParticleEnemyInstance;

    BloodPoolEffect _bloodPoolEffectPlayer;
    BloodPoolEffect _bloodPoolEffectEnemy;

    ParticleSystem[] _bloodEmittersPlayer;
    int _emittersNumberPlayer;

    ParticleSystem[] _bloodEmittersEnemy;
    int _emittersNumberEnemy;

    HudBlood _hudBlood;
    Camera _cameraMain;

    bool _enable;

    /// <summary>
    /// HitEnemy orients whatever transform the handler returns when given the enemy particle
    /// instance and _spawnOffSet.
    /// </summary>
    public delegate Transform XformSpawner(Transform spawner, Vector3 offSet);
    public XformSpawner EventXformSpawner;

    /// <summary>
    /// Returns null when no handler is subscribed. It reads _bloodParticleEnemyInstance, so Init
    /// must have run first.
    /// </summary>
    public Transform GetSpawnPosition() {
        if (EventXformSpawner != null) {
            return EventXformSpawner(_bloodParticleEnemyInstance.transform, _spawnOffSet);
        }

        return null;
    }

    // Use this for initialization
    public void Init() {
        //Particles Instance
        _bloodParticlePlayerInstance = Instantiate(_bloodParticlePlayer) as GameObject;
        // The emitter arrays and their lengths are cached once, so each hit replays the existing
        // systems instead of instantiating new ones.
        _bloodEmittersPlayer = _bloodParticlePlayerInstance.transform.GetComponentsInChildren<ParticleSystem>();
        _emittersNumberPlayer = _bloodEmittersPlayer.Length;

        _bloodParticleEnemyInstance = Instantiate(_bloodParticleEnemy) as GameObject;
        _bloodEmittersEnemy = _bloodParticleEnemyInstance.transform.GetComponentsInChildren<ParticleSystem>();
        _emittersNumberEnemy = _bloodEmittersEnemy.Length;

        _bloodParticleEnemyInstance.transform.position = _spawnPosition.position;

        _cameraMain = Camera.main;

        _hudBlood = GameObject.FindGameObjectWithTag("UICamera").GetComponent<HudBlood>();

        _bloodPoolEffectPlayer = _bloodPoolPlayer.GetComponent<BloodPoolEffect>();
        _bloodPoolEffectEnemy = _bloodPoolEnemy.GetComponent<BloodPoolEffect>();

        _enable = true;
    }

    /// <summary>
    /// Only the Head case destroys the previously spawned flow before creating another. Neck adds a
    /// new one, and the field then refers to the newest. Any other string does nothing.
    /// </summary>
    public void FlowEnemyBlood(Transform spawnPoint, string newFlow) {
        switch (newFlow) {
            case "Head":
                if (_bloodFlowParticleEnemyInstance != null) {
                    Destroy(_bloodFlowParticleEnemyInstance);
                }

                InstantiateFlow(_bloodFlowHeadEmitterEnemy, spawnPoint);
                break;
            case "Neck":
                InstantiateFlow(_bloodFlowNeckEmitterEnemy, spawnPoint);
                break;
        }
    }

    /// <summary>
    /// The flow is parented to spawnPoint with zero local offset and rotation, so it moves with
    /// that node.
    /// </summary>
    public void InstantiateFlow(GameObject bloodToInstanciate, Transform spawnPoint) {
        _bloodFlowParticleEnemyInstance = Instantiate(bloodToInstanciate) as GameObject;
        _bloodFlowParticleEnemyInstance.transform.parent = spawnPoint;
        _bloodFlowParticleEnemyInstance.transform.localPosition = Vector3.zero;
        _bloodFlowParticleEnemyInstance.transform.localRotation = Quaternion.identity;
    }

    public void HitPlayer(Transform spawner, float angle) {
        if (!_enable) {
            return;
        }

        Transform _spawnTransform = _bloodParticlePlayerInstance.transform;
        _spawnTransform.position = spawner.transform.position;

        // Points the effect's forward along the camera's back vector, so it faces the camera, and
        // uses the camera's up as its up.
        _spawnTransform.LookAt(_spawnTransform.position + _cameraMain.transform.rotation * Vector3.back, _cameraMain.transform.rotation * Vector3.up);
        // Rolls the effect about world Z by angle - 90. For example, angle 90 gives no roll and
        // angle 0 gives -90 degrees. HitEnemy adds 180, which turns enemy blood the opposite way.
        _spawnTransform.Rotate(new Vector3(0f, 0f, angle - 90f), Space.World);

        // Positioning happens either way; only playback depends on the violence setting.
        if (SettingsManager.Instance.ViolenceEnabled) {

			for (int i = 0; i < _emittersNumberPlayer; i++) {
				_bloodEmittersPlayer[i].Play();
			}
		}
    }

    public void HitEnemy(float angle) {
        if (!_enable) {
            return;
        }

        // Requires an EventXformSpawner handler, and the transform it returns is the one oriented
        // below.
        Transform _spawnTransform = GetSpawnPosition();

        _spawnTransform.LookAt(_spawnTransform.position + _cameraMain.transform.rotation * Vector3.back, _cameraMain.transform.rotation * Vector3.up);
        _spawnTransform.Rotate(new Vector3(0f, 0f, angle - 90f + 180f), Space.World);

        if (SettingsManager.Instance.ViolenceEnabled) {

            for (int i = 0; i < _emittersNumberEnemy; i++) {
                _bloodEmittersEnemy[i].Play();
            }
        }
    }

    public void Damage(CombatEnums.Direction direction) {
        if (!_enable) {
            return;
        }

        _hudBlood.Splash(direction);
    }

    /// <summary>
    /// The pool methods ignore _enable and work any time after Init.
    /// </summary>
    public void BloodPoolOnEnemy(Transform bloodPoolNode){
        _bloodPoolEffectEnemy.Play(bloodPoolNode);
    }

    public void BloodPoolOnPlayer(Transform bloodPoolNode) {
        _bloodPoolEffectPlayer.Play(bloodPoolNode);
    }

    public void FadeBloodPoolOnPlayer() {
        _bloodPoolEffectPlayer.Fade();
    }

    /// <summary>
    /// Hides and stops both pools and clears the enemy particles. The player emitters are left as
    /// they are.
    /// </summary>
    public void Restart() {
        _bloodPoolEffectEnemy.Restart();

        _bloodPoolEffectPlayer.Restart();

        for (int i = 0; i < _emittersNumberEnemy; i++) {
            _bloodEmittersEnemy[i].Clear();
        }
    }

    /// <summary>
    /// Enabling only sets the flag, while disabling also resets the effects through Restart.
    /// </summary>
    public void Enable(bool enable) {
        _enable = enable;

        if (!enable) {
            Restart();
        }
    }
}
