/*
 * Holds its GameObject at the anchor's X and Z with a fixed Y, and destroys itself after a
 * lifetime set in Start.
 */
using UnityEngine;

public class UnbreakableEffect : MonoBehaviour
{
	public Transform Anchor
	{
		get
		{
			return _anchor;
		}
		
		set
		{
			_anchor = value;
		}
	}

	public float PosY
	{
		get
		{
			return _posY;
		}
		
		set
		{
			_posY = value;
		}
	}

	public Transform _anchor;
	public float _posY;
	
	private float _time;
	public float _extraTimeAutoDestroy = 1f;
	private float _timeAutoDestroy = -1f;

	void Start()
	{
		ParticleSystem[] particleSystems = GetComponentsInChildren<ParticleSystem>();

		if (particleSystems.GetLength(0) > 0)
		{
			for(int i = 0; i < particleSystems.GetLength(0); ++i){
				// The lifetime is the longest duration plus startDelay among the child systems.
				// For example, 2+0.5 and 1.5+0 give 2.5, and with the extra 1 that makes 3.5
				// seconds. With no systems, it is -1 plus the extra.
				if(particleSystems[i].duration + particleSystems[i].startDelay > _timeAutoDestroy){
					_timeAutoDestroy = particleSystems[i].duration + particleSystems[i].startDelay;
				}
			}
		}
		
		_timeAutoDestroy += _extraTimeAutoDestroy;
	}

	void Update()
	{
		if(_anchor != null){
			var position = _anchor.position;
			position.y = _posY;
			
			transform.position = position;
		}
		
		// Time is added after this check, so destruction happens on the first frame where the
		// total is already past the lifetime.
		if(_time > _timeAutoDestroy){
			DestroyObject(gameObject);
		}
		
		_time += Time.deltaTime;
	}
}
