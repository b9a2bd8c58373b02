using UnityEngine;

/// <summary>
/// The arena's crowd: it murmurs through the fight (a loop whose volume follows its
/// excitement) and cheers, gasps or boos at the fight's events. Each event raises (or, on a
/// defeat, drops) the excitement, which calms down again over time. Nothing is heard when the
/// crowd feedback is off in the settings.
/// </summary>
public class CrowdController : MonoBehaviour
{
	public AudioClip _ambientLoop;
	public AudioClip[] _cheerClips;
	public AudioClip[] _bigCheerClips;
	public AudioClip[] _gaspClips;
	public AudioClip[] _booClips;

	// excitement lost per second
	public float _excitementDecay = 0.05f;
	// excitement from which the crowd cheers loudly
	public float _bigCheerExcitement = 0.6f;
	// volume of the murmur when calm and when at its most excited
	public float _ambientMinVolume = 0.3f;
	public float _ambientMaxVolume = 1f;

	private float _excitement;
	private bool _paused;
	private AudioSource _ambientChannel;

	public void Init()
	{
		_excitement = 0f;
		_paused = false;
		StartAmbient();
	}

	public void Pause(bool pause)
	{
		_paused = pause;
		if (_paused)
		{
			StopAmbient();
		}
		else
		{
			StartAmbient();
		}
	}

	void Update()
	{
		if (_paused)
		{
			return;
		}

		_excitement = Mathf.Clamp01(_excitement - _excitementDecay * Time.deltaTime);

		if (!SettingsManager.Instance.CrowdFeedback)
		{
			StopAmbient();
		}
		else if (_ambientChannel == null || !_ambientChannel.isPlaying || _ambientChannel.clip != _ambientLoop)
		{
			StartAmbient();
		}

		if (_ambientChannel != null)
		{
			_ambientChannel.volume = Mathf.Lerp(_ambientMinVolume, _ambientMaxVolume, _excitement);
		}
	}

	void OnDestroy()
	{
		StopAmbient();
	}

	#region Reactions

	public void RegularAttackReaction(float damage, bool critical)
	{
		if (critical)
		{
			React(0.15f, _cheerClips);
		}
		else
		{
			AddExcitement(0.05f);
		}
	}

	public void LastAttackReaction(int lastAttackSize, int attackCounter, bool enemyAlive, bool critical)
	{
		float amount = 0.1f * lastAttackSize;
		if (!enemyAlive || critical)
		{
			React(amount, _bigCheerClips);
		}
		else
		{
			React(amount, null);
		}
	}

	public void SpecialAttackReaction(int level)
	{
		React(0.2f * level, _bigCheerClips);
	}

	public void RegularReaction()
	{
		React(0.1f, null);
	}

	public void StageChangeReaction()
	{
		React(0.2f, _gaspClips);
	}

	public void CinematicsReaction()
	{
		React(0.1f, _cheerClips);
	}

	public void CinematicsReaction(EnemyFightStyleData.EnemyCinematicsData cinematicsData, bool skippable)
	{
		React(0.1f, _cheerClips);
	}

	public void PlayerVictoryReaction(PlayerVictoryStageData victoryStageData, string enemyId, WorldMapActData.CombatData.EventMasteryLevel mastery)
	{
		_excitement = 0f;
		React(1f, _bigCheerClips);
	}

	public void PlayerDefeatReaction(PlayerLostStageData lostStageData, string enemyId)
	{
		_excitement = 0f;
		Play(_booClips);
	}

	#endregion

	// raises the excitement and plays a clip of the bank (null: a cheer, loud when the crowd is excited)
	private void React(float excitement, AudioClip[] bank)
	{
		AddExcitement(excitement);

		if (bank == null)
		{
			bank = _excitement >= _bigCheerExcitement ? _bigCheerClips : _cheerClips;
		}
		Play(bank);
	}

	private void AddExcitement(float amount)
	{
		if (!_paused)
		{
			_excitement = Mathf.Clamp01(_excitement + amount);
		}
	}

	private void Play(AudioClip[] bank)
	{
		if (_paused || !SettingsManager.Instance.CrowdFeedback)
		{
			return;
		}

		if (bank != null && bank.Length > 0)
		{
			SoundManager.Instance.PlaySoundEffect(bank[Random.Range(0, bank.Length)]);
		}
	}

	private void StartAmbient()
	{
		if (_paused || _ambientLoop == null || !SettingsManager.Instance.CrowdFeedback)
		{
			return;
		}

		if (_ambientChannel != null && _ambientChannel.isPlaying && _ambientChannel.clip == _ambientLoop)
		{
			return;
		}

		ReleaseAmbientChannel();
		_ambientChannel = SoundManager.Instance.PlaySoundEffect(_ambientLoop, true);
	}

	private void StopAmbient()
	{
		if (_ambientChannel != null && _ambientChannel.isPlaying && _ambientChannel.clip == _ambientLoop)
		{
			_ambientChannel.Stop();
		}
		ReleaseAmbientChannel();
	}

	// the SoundManager reuses its channels: give the murmur's channel back at full volume
	private void ReleaseAmbientChannel()
	{
		if (_ambientChannel != null)
		{
			_ambientChannel.volume = 1f;
		}
		_ambientChannel = null;
	}
}
