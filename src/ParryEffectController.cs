/*
 * Emits a parry burst from one reused particle instance. The instance is placed at a hit point,
 * faces the camera and is rolled by the hit angle. Init must run before Hit, since it creates that
 * instance and caches its emitters and the main camera.
 */
using UnityEngine;

public class ParryEffectController : MonoBehaviour 
{
    public GameObject   _parryParticle;

    private GameObject  _parryParticleInstance;
    private ParticleEmitter[] _parryEmitters;
    private int         _emitersNumber;
    private Camera      _cameraMain;

    public void Init()
    {
        _parryParticleInstance  = Instantiate(_parryParticle) as GameObject;
        _parryEmitters          = _parryParticleInstance.transform.GetComponentsInChildren<ParticleEmitter>();
        _emitersNumber          = _parryEmitters.Length;
        _cameraMain             = Camera.main;
    }

    public void Hit(Vector3 spawnerPosition, float angle)
    {
        Transform spawner = _parryParticleInstance.transform;

        spawner.position = spawnerPosition;
        // Aims the forward axis opposite the camera's forward, so the effect faces the viewer,
        // with its up matching the camera's up.
        spawner.LookAt(spawner.position + _cameraMain.transform.rotation * Vector3.back, _cameraMain.transform.rotation * Vector3.up);
        // Rolls about local Z by angle minus 90: an angle of 90 gives no roll, and 180 gives a 90
        // degree roll.
        spawner.Rotate(new Vector3(0, 0, angle - 90.0f), Space.Self);

        for (int i = 0; i < _emitersNumber; i++)
        {
            _parryEmitters[i].Emit();
        }
    }
}
