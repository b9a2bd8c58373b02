/*
 * Plays a fighter's combat sounds through the SoundManager singleton, drawing clips from the
 * serialized banks. Each On* handler asks GetRandomSFXFromBank for a clip and passes whatever it
 * gets, including null for an empty or missing bank, straight to PlaySoundEffect. PlayEventClip
 * instead picks the bank from the event name's prefix and the clip from its numeric suffix.
 * StopSFX finds the banks by reflection, so banks a subclass adds are stopped along with these
 * nine.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Reflection;

/// <summary>
/// Sounds of a fighter (base of PlayerSoundController and EnemySoundController): banks of
/// clips, one played at random through the SoundManager on each combat event, and the
/// clips named by the model's animation events ("DamageWeak0", "Block1", "Scream2"...).
/// </summary>
public class ParticipantSoundController : MonoBehaviour
{
	[SerializeField]
	public AudioClip[] _damageWeakClip;
	[SerializeField]
	public AudioClip[] _damageStrongClip;
	[SerializeField]
	public AudioClip[] _blockClip;
	[SerializeField]
	public AudioClip[] _raiseShieldClip;
	[SerializeField]
	public AudioClip[] _slowDownClip;
	[SerializeField]
	public AudioClip[] _voicesOver;
	[SerializeField]
	public AudioClip[] _screams;
	[SerializeField]
	public AudioClip[] _effects;
	[SerializeField]
	public AudioClip[] _combat;

	public void OnDamageWeak()
	{
		SoundManager.Instance.PlaySoundEffect(GetRandomSFXFromBank(_damageWeakClip));
	}

	public void OnDamageStrong()
	{
		SoundManager.Instance.PlaySoundEffect(GetRandomSFXFromBank(_damageStrongClip));
	}

	public void OnBlock()
	{
		SoundManager.Instance.PlaySoundEffect(GetRandomSFXFromBank(_blockClip));
	}

	public void OnVictory()
	{
		SoundManager.Instance.PlaySoundEffect(GetRandomSFXFromBank(_voicesOver));
	}

	public void OnSlowDown()
	{
		SoundManager.Instance.PlaySoundEffect(GetRandomSFXFromBank(_slowDownClip));
	}

	public void OnRaiseShield()
	{
		SoundManager.Instance.PlaySoundEffect(GetRandomSFXFromBank(_raiseShieldClip));
	}

	/// <summary>
	/// Stops every clip of this fighter's banks that is playing.
	/// </summary>
	public void StopSFX()
	{
		// The field list comes from the runtime type, so AudioClip[] fields declared in a subclass
		// are included without being listed here.
		foreach (FieldInfo field in GetType().GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
		{
			if (field.FieldType == typeof(AudioClip[]))
			{
				AudioClip[] bank = (AudioClip[])field.GetValue(this);
				if (bank != null)
				{
					foreach (AudioClip clip in bank)
					{
						SoundManager.Instance.StopSFX(clip);
					}
				}
			}
		}
	}

	/// <summary>
	/// Plays the clip an animation event names: a bank's name and the clip's index in it.
	/// </summary>
	public virtual void PlayEventClip(string name)
	{
		if (string.IsNullOrEmpty(name))
		{
			return;
		}

		AudioClip[] bank = null;
		string bankName = null;

		// The first prefix that matches wins: "Block1" selects _blockClip with bankName "Block",
		// leaving "1" as the suffix to parse below.
		if (name.StartsWith("DamageWeak")) { bank = _damageWeakClip; bankName = "DamageWeak"; }
		else if (name.StartsWith("DamageStrong")) { bank = _damageStrongClip; bankName = "DamageStrong"; }
		else if (name.StartsWith("Block")) { bank = _blockClip; bankName = "Block"; }
		else if (name.StartsWith("RaiseShield")) { bank = _raiseShieldClip; bankName = "RaiseShield"; }
		else if (name.StartsWith("SlowDown")) { bank = _slowDownClip; bankName = "SlowDown"; }
		else if (name.StartsWith("VoiceOver")) { bank = _voicesOver; bankName = "VoiceOver"; }
		else if (name.StartsWith("Scream")) { bank = _screams; bankName = "Scream"; }
		else if (name.StartsWith("Effect")) { bank = _effects; bankName = "Effect"; }
		else if (name.StartsWith("Combat")) { bank = _combat; bankName = "Combat"; }

		// An unknown prefix returns silently, with no warning, unlike a bad index.
		if (bankName == null)
		{
			return;
		}

		int index;
		// A bare prefix such as "Scream" leaves an empty suffix, which fails to parse and is
		// logged.
		if (!int.TryParse(name.Substring(bankName.Length), out index))
		{
			Debug.LogWarning("SoundClip not found: " + name);
			return;
		}

		// This also rejects a null bank and negative indexes: "Block-1" parses to -1, and "Block3"
		// with a three-clip bank is out of range.
		if (bank != null && index >= 0 && index < bank.Length)
		{
			SoundManager.Instance.PlaySoundEffect(bank[index]);
		}
		else
		{
			Debug.LogWarning("SoundClip not found: " + name);
		}
	}

	public AudioClip GetRandomSFXFromBank(AudioClip[] bank)
	{
		// Callers pass this null on to PlaySoundEffect unchanged.
		if (bank == null || bank.Length == 0)
		{
			return null;
		}
		// The int overload of Random.Range excludes its maximum, so the index runs from 0 to
		// Length-1.
		return bank[Random.Range(0, bank.Length)];
	}

	public AudioClip[] AudioListToAudioArray(LateList<AudioClip> list)
	{
		List<AudioClip> clips = new List<AudioClip>();
		// A null list gives an empty array, and null entries are skipped, so the result can be
		// shorter than the list.
		if (list != null)
		{
			for (int i = 0; i < list.Count; i++)
			{
				AudioClip clip = list[i];
				if (clip != null)
				{
					clips.Add(clip);
				}
			}
		}
		return clips.ToArray();
	}
}
