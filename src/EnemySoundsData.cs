/*
 * Groups an enemy's audio into named AudioClip arrays held as a ScriptableObject asset; each bank
 * is a plain public array, and nothing here picks a clip, so choosing one is the reader's job.
 */
using UnityEngine;

public class EnemySoundsData : ScriptableObject
{
  public AudioClip[] IntroSoundBank;
  public AudioClip[] WeakSoundBank;
  public AudioClip[] StrongSoundBank;
  public AudioClip[] BlockSoundBank;
  public AudioClip[] RaiseShieldSoundBank;
  public AudioClip[] DamageWeakSoundBank;
  public AudioClip[] DamageStrongSoundBank;
  public AudioClip[] SlowDownSoundBank;
  public AudioClip[] VoiceOverSoundBank;
  public AudioClip[] ScreamsSoundBank; 
  public AudioClip[] EffectsSoundBank;
  public AudioClip[] CombatSoundBank;
  public AudioClip[] PreVictorySoundBank;
}
