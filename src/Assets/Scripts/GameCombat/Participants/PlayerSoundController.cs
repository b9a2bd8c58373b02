/*
 * Plays the player's combat sound effects. Each handler passes one serialized clip bank to the
 * inherited GetRandomSFXFromBank and hands the returned clip to the SoundManager singleton, so a
 * bank has to be filled in the inspector before its handler has anything to play. PlayEventClip
 * extends the base event handling: event names made of Miss plus a number pick one specific miss
 * clip by index instead of a random one.
 */
using UnityEngine;

public class PlayerSoundController : ParticipantSoundController 
{
	[SerializeField]
	public AudioClip[] 	_scratchClip;
	[SerializeField]
	public AudioClip[] 	_attackClip;
	[SerializeField]
	public AudioClip[] 	_lastAttackClip;
	[SerializeField]
	public AudioClip[] 	_criticalAttackClip; //jingle

	[SerializeField]
	public AudioClip[] 	_staminaOutClip;
	[SerializeField]
	public AudioClip[] 	_staminaOutClickClip;

	[SerializeField]
	public AudioClip[] 	_missClip;
		[SerializeField]
	public AudioClip[] 	_dodgeClip;
	[SerializeField]
	public AudioClip[] 	_parryClip;
		[SerializeField]
	public AudioClip[] 	_potionClip;
		[SerializeField]
	public AudioClip[] 	_specialAttackClip; //sfx to trigger the character during special attack sequence
		[SerializeField]
	public AudioClip[] 	_specialAttackWeaponHitClip; //jingle played in silence with weapon
		[SerializeField]
	public AudioClip[] 	_specialAttackShieldHitClip; //jingle played in silence with shield
		[SerializeField]
	public AudioClip[] 	_perfectBreakLeft;
		[SerializeField]
	public AudioClip[] 	_perfectBreakRight;

	public void OnPerfectBreakLeft(){
		SoundManager.Instance.PlaySoundEffect(GetRandomSFXFromBank(_perfectBreakLeft));
	}

	public void OnPerfectBreakRight(){
		SoundManager.Instance.PlaySoundEffect(GetRandomSFXFromBank(_perfectBreakRight));
	}

	public void OnScratch(){	
		SoundManager.Instance.PlaySoundEffect(GetRandomSFXFromBank(_scratchClip));
	}

	public void OnAttack(){	
		SoundManager.Instance.PlaySoundEffect(GetRandomSFXFromBank(_attackClip));
	}
	
	public void OnLastAttack(){	
		SoundManager.Instance.PlaySoundEffect(GetRandomSFXFromBank(_lastAttackClip));
	}
	
	public void OnCriticalAttack(){	
		SoundManager.Instance.PlaySoundEffect(GetRandomSFXFromBank(_criticalAttackClip));	
	}
	
	public void OnStaminaOut(){	
		SoundManager.Instance.PlaySoundEffect(GetRandomSFXFromBank(_staminaOutClip));	
	}
	
	public void OnStaminaOutClick(){	
		SoundManager.Instance.PlaySoundEffect(GetRandomSFXFromBank(_staminaOutClickClip));	
	}
	
	public void OnMiss(){
		SoundManager.Instance.PlaySoundEffect(GetRandomSFXFromBank(_missClip));	
	}
	
	public void OnDodge(){
		SoundManager.Instance.PlaySoundEffect(GetRandomSFXFromBank(_dodgeClip));	
	}
	
	public void OnParry(){
		SoundManager.Instance.PlaySoundEffect(GetRandomSFXFromBank(_parryClip));	
	}
	
	public void OnPotion(){
		SoundManager.Instance.PlaySoundEffect(GetRandomSFXFromBank(_potionClip));	
	}
	
	public void OnSpecialAttack(){
		SoundManager.Instance.PlaySoundEffect(GetRandomSFXFromBank(_specialAttackClip));
	}
	
	public void OnSpecialAttackWeaponHit(){
		SoundManager.Instance.PlaySoundEffect(GetRandomSFXFromBank(_specialAttackWeaponHitClip));
	}
	
	public void OnSpecialAttackShieldHit(){
		SoundManager.Instance.PlaySoundEffect(GetRandomSFXFromBank(_specialAttackShieldHitClip));
	}
	
	/// <summary>
	/// The base handling runs first for every name, and the indexed miss lookup is added after it;
	/// a name such as Miss2 gives index 2 and plays _missClip[2].
	/// </summary>
	public override void PlayEventClip(string name)
	{
		
		base.PlayEventClip(name);
		if(name.Contains("Miss"))
		{
			// Everything after the first four characters is taken as the index, so the name must
			// start with Miss followed only by digits or int.Parse throws; NearMiss1 contains Miss
			// but yields the text Miss1 here.
			int missIndex = int.Parse(name.Substring("Miss".Length));
			// An index past the end of the bank plays nothing and only logs a warning.
			if(missIndex<_missClip.Length)
				SoundManager.Instance.PlaySoundEffect(_missClip[missIndex]);
			else
				Debug.LogWarning("SoundClip not found: "+name);
		}
	}

}
