/*
 * Keeps one live instance of each of two particle prefabs and re-fires them on request at a given
 * transform, turned to face the main camera and rolled by an angle. Init must run first: it caches
 * Camera.main, instantiates both prefabs and collects their ParticleEmitter children. SparkEffect
 * and CriticalSparkEffect then pass their own instance and emitters to Hit.
 */
using UnityEngine;

public class SparkEffectController : MonoBehaviour {

	public GameObject _sparkParticle;			// Prefab with spark particle (2 particle emitters) 
	public GameObject _criticalParticle;		// Prefab with critical spark particle (1 particle emitter)

	private GameObject _sparkParticleInstance;
	private GameObject _criticalParticleInstance;
	
	private ParticleEmitter[] _sparkEmitters; 
	private ParticleEmitter[] _criticalEmitters; 
	
	private Camera _cameraMain;

	// Use this for initialization
	public void Init () {
		_cameraMain = Camera.main;

		InitEmitters(_sparkParticle, out _sparkParticleInstance, out _sparkEmitters);
		InitEmitters(_criticalParticle, out _criticalParticleInstance, out _criticalEmitters);
	}

	private void InitEmitters(GameObject particleFX, out GameObject instance, out ParticleEmitter[] emitters) {
		instance = Instantiate (particleFX) as GameObject;
		emitters = instance.transform.GetComponentsInChildren<ParticleEmitter> ();
	}

	private void Hit(Transform spawnerTransfrom, float angle, GameObject instance, ParticleEmitter[] emitters){
		Transform tr = instance.transform;
		
		tr.position = spawnerTransfrom.position;
		// The look target lies one unit toward the camera, so the instance's forward points back
		// at the camera and its up matches the camera's up.
		tr.LookAt(tr.position + _cameraMain.transform.rotation * -Vector3.forward,
			 _cameraMain.transform.rotation * Vector3.up);
		
		// This rolls the effect about its facing axis. An angle of 90 gives no roll, and an angle
		// of 0 gives -90 degrees.
		Vector3 sparkAngles = new Vector3(0,0, angle-90);
		tr.Rotate(sparkAngles, Space.Self);
		
		for(int i = 0; i < emitters.Length; i++)
		{
			emitters[i].Emit();
		}
	}

	public void SparkEffect(Transform spawnerTransfrom, float angle){
		Hit (spawnerTransfrom, angle, _sparkParticleInstance, _sparkEmitters);
	}

	public void CriticalSparkEffect(Transform spawnerTransfrom, float angle){
		Hit (spawnerTransfrom, angle, _criticalParticleInstance, _criticalEmitters);
	}
}
