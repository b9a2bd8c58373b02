/*
 * Holds enemy audio banks, which the Set methods can replace at runtime, and plays them in two
 * ways: the On methods pass a random clip from a bank to the shared SoundManager, while
 * PlayEventClip plays the clip at the index written in an event name.
 */
using UnityEngine;
public class EnemySoundController : ParticipantSoundController {
	public AudioClip[] _weakAttackClip;
	public AudioClip[] _strongAttackClip;
	public AudioClip[] _introClip;
	public AudioClip[] _preVictory;
	public void SetIntroBank(AudioClip[] bank) {
		_introClip = bank;
	}
	public void SetPreVictoryBank(AudioClip[] bank) {
		_preVictory = bank;
	}
	public void SetWeakAttackBank(AudioClip[] bank) {
		_weakAttackClip = bank;
	}
	public void SetStrongAttackBank(AudioClip[] bank) {
		_strongAttackClip = bank;
	}
	public void SetDamageWeakBank(AudioClip[] bank) {
		_damageWeakClip = bank;
	}
	public void SetDamageStrongBank(AudioClip[] bank) {
		_damageStrongClip = bank;
	}
	public void SetBlockBank(AudioClip[] bank) {
		_blockClip = bank;
	}
	public void SetRaiseShieldBank(AudioClip[] bank) {
		_raiseShieldClip = bank;
	}
	public void SetSlowDownBank(AudioClip[] bank) {
		_slowDownClip = bank;
	}
	public void SetVoiceOverBank(AudioClip[] bank) {
		_voicesOver = bank;
	}
	public void SetScreamsBank(AudioClip[] bank) {
		_screams = bank;
	}
	public void SetEffectsBank(AudioClip[] bank) {
		_effects = bank;
	}
	public void SetCombatBank(AudioClip[] bank) {
		_combat = bank;
	}
	public void OnPreVictory() {
		SoundManager.Instance.PlaySoundEffect(GetRandomSFXFromBank(_preVictory));
	}
	public void OnIntro() {
		SoundManager.Instance.PlaySoundEffect(GetRandomSFXFromBank(_introClip));
	}
	public void OnWeakAttack() {
		SoundManager.Instance.PlaySoundEffect(GetRandomSFXFromBank(_weakAttackClip));
	}
	public void OnStrongAttack() {
		SoundManager.Instance.PlaySoundEffect(GetRandomSFXFromBank(_strongAttackClip));
	}
	/// <summary>
	/// Runs the base handling first, then adds attack clips; names containing "Damage" are skipped
	/// here even when they also contain "Weak" or "Strong".
	/// </summary>
	public override void PlayEventClip(string name) {
		base.PlayEventClip(name);
		// The prefix must open the name: "Weak2" gives Substring(4) = "2", so index 2 of the weak
		// bank plays. A name containing both words takes this branch.
		if (!name.Contains("Damage") && name.Contains("Weak")) {
			int i = int.Parse(name.Substring(("Weak".Length)));
			// An index past the bank's end logs a warning instead of throwing.
			if (i < _weakAttackClip.Length) {
				SoundManager.Instance.PlaySoundEffect(_weakAttackClip[i]);
			} else {
				Debug.LogWarning("SoundClip not found: " + name);
			}
		} else if (!name.Contains("Damage") && name.Contains("Strong")) {
			int i = int.Parse(name.Substring(("Strong".Length)));
			if (i < _strongAttackClip.Length) {
				SoundManager.Instance.PlaySoundEffect(_strongAttackClip[i]);
			} else {
				Debug.LogWarning("SoundClip not found: " + name);
			}
		}
	}
}
