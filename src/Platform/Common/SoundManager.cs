using System.Collections.Generic;
using UnityEngine;

/**
 * Plays the sound effects and the background music through AudioSources on its own GameObject.
 * Nothing plays while the sound effects are off (SettingsManager.SFXEnabled), and turning them
 * off stops the effects that are playing; the music likewise follows SettingsManager.BGMEnabled.
 */
public class SoundManager : MonoBehaviour
{
	// the instance
	private static SoundManager _instance;
	
	// the channels, reused when they are free
	private List<AudioSource> _channels = new List<AudioSource>();
	
	// the music's own channel, looping its clip
	private AudioSource _musicChannel;
	
	/**
	 * Gets the sound manager, creating it when there is none.
	 */
	public static SoundManager Instance
	{
		get
		{
			if(_instance == null)
			{
				GameObject go = new GameObject(typeof(SoundManager).Name);
				_instance = go.AddComponent<SoundManager>();
				DontDestroyOnLoad(go);
			}
			
			return _instance;
		}
	}
	
	// becomes the instance when placed in a scene
	private void Awake()
	{
		if(_instance == null)
		{
			_instance = this;
		}
	}
	
	// forgets the instance when destroyed
	private void OnDestroy()
	{
		if(_instance == this)
		{
			_instance = null;
		}
	}
	
	// stops every effect when the effects are turned off; stops or resumes the music as it is turned off or on
	private void Update()
	{
		if(!SettingsManager.Instance.SFXEnabled)
		{
			StopAllSFX();
		}
		if(_musicChannel != null && _musicChannel.clip != null && _musicChannel.isPlaying != SettingsManager.Instance.BGMEnabled)
		{
			if(SettingsManager.Instance.BGMEnabled)
			{
				_musicChannel.Play();
			}
			else
			{
				_musicChannel.Stop();
			}
		}
	}
	
	/**
	 * Plays a music in a loop (while the music is on), in place of the one playing; the same music
	 * goes on uninterrupted, and none stops the music.
	 *
	 * @param clip music to play, or null
	 */
	public void PlayMusic(AudioClip clip)
	{
		if(_musicChannel == null)
		{
			_musicChannel = gameObject.AddComponent<AudioSource>();
			_musicChannel.playOnAwake = false;
			_musicChannel.loop = true;
		}
		if(_musicChannel.clip == clip)
		{
			return;
		}
		_musicChannel.Stop();
		_musicChannel.clip = clip;
		if(clip != null && SettingsManager.Instance.BGMEnabled)
		{
			_musicChannel.Play();
		}
	}
	
	/**
	 * Plays a sound effect once.
	 *
	 * @param clip clip to play
	 */
	public void PlaySoundEffect(AudioClip clip)
	{
		PlaySoundEffect(clip, false);
	}
	
	/**
	 * Plays a sound effect.
	 *
	 * @param clip clip to play
	 * @param loop whether the clip repeats until stopped
	 * @return the channel that plays it, or null when nothing plays (no clip, effects off)
	 */
	public AudioSource PlaySoundEffect(AudioClip clip, bool loop)
	{
		if(clip == null || !SettingsManager.Instance.SFXEnabled)
		{
			return null;
		}
		
		AudioSource channel = GetFreeChannel();
		channel.clip = clip;
		channel.loop = loop;
		channel.Play();
		return channel;
	}
	
	/**
	 * Plays one of the clips, chosen at random.
	 *
	 * @param clips clips to choose from
	 */
	public void PlayRandomSoundEffect(AudioClip[] clips)
	{
		if(clips == null || clips.Length == 0)
		{
			return;
		}
		
		PlaySoundEffect(clips[Random.Range(0, clips.Length)]);
	}
	
	/**
	 * Stops every channel playing a clip.
	 *
	 * @param clip clip to stop
	 */
	public void StopSFX(AudioClip clip)
	{
		if(clip == null)
		{
			return;
		}
		
		foreach(AudioSource channel in _channels)
		{
			if(channel != null && channel.clip == clip && channel.isPlaying)
			{
				channel.Stop();
			}
		}
	}
	
	/**
	 * Stops every sound effect.
	 */
	public void StopAllSFX()
	{
		foreach(AudioSource channel in _channels)
		{
			if(channel != null && channel.isPlaying)
			{
				channel.Stop();
			}
		}
	}
	
	// gets a channel that is not playing, adding one when all are busy
	private AudioSource GetFreeChannel()
	{
		_channels.RemoveAll(channel => channel == null);
		
		foreach(AudioSource channel in _channels)
		{
			if(!channel.isPlaying)
			{
				return channel;
			}
		}
		
		AudioSource added = gameObject.AddComponent<AudioSource>();
		_channels.Add(added);
		return added;
	}
}
