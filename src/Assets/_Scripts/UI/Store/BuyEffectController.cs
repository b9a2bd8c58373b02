/*
 * Plays a one-shot store purchase effect made of sprites, animations, particle systems and an
 * optional sound. Awake freezes particle playback and hides everything. PlayEffect shows and
 * starts every part, then schedules HideComponents. StopEffect halts and hides everything at once.
 */
using UnityEngine;

/// <summary>
/// Controller of buy effect, manage groups of particles and animations.
/// </summary>
public class BuyEffectController : MonoBehaviour 
{
	public Animation[]				_animations;
	public ParticleSystem[]			_particles;
	public PackedSprite[]			_sprites;
	public AudioClip				_effectSound;
		
	public void Awake() 
	{
		foreach(ParticleSystem singleParticle in _particles)
		{
			// Zero playback speed keeps the particles from advancing until PlayEffect sets it back
			// to 1.
			singleParticle.playbackSpeed = 0f;
		}

		HideComponents();
	}

	/// <summary>
	/// This method hide all animations, sprites and particles
	/// </summary>
	public void HideComponents()
	{
		foreach(PackedSprite singleSprite in _sprites)
		{
			singleSprite.renderer.enabled = false;
		}

		foreach(Animation singleAnimation in _animations)
		{
			singleAnimation.Stop();
		}

		foreach(ParticleSystem singleParticle in _particles)
		{
			singleParticle.Stop();
			singleParticle.renderer.enabled = false;
		}
	}

	/// <summary>
	/// Plays this effect
	/// </summary>
	public void PlayEffect()
	{
		float animationLength = 0f;

		if(_effectSound != null)
		{
			SoundManager.Instance.PlaySoundEffect(_effectSound);
		}

		foreach(PackedSprite singleSprite in _sprites)
		{
			singleSprite.renderer.enabled = true;
		}

		foreach(Animation singleAnimation in _animations)
		{
			singleAnimation.Play();
			// Only the last animation's clip length survives the loop; with no animations it stays
			// 0, and the hide is invoked with no delay.
			animationLength = singleAnimation.clip.length;
		}

		foreach(ParticleSystem singleParticleSystem in _particles)
		{
			singleParticleSystem.playbackSpeed = 1f;
			singleParticleSystem.renderer.enabled = true;
			singleParticleSystem.Play();
		}

		// Invoked by method name, so renaming HideComponents makes this call find nothing.
		Invoke("HideComponents", animationLength);
	}

	/// <summary>
	/// Stops this effect
	/// </summary>
	public void StopEffect()
	{
		float animationLength = 0f;

		if(_effectSound != null)
		{
			// The sound is stopped only when a clip is assigned, matching the guard in PlayEffect.
			SoundManager.Instance.StopSFX(_effectSound);
		}

		foreach(PackedSprite singleSprite in _sprites)
		{
			singleSprite.renderer.enabled = false;
		}

		foreach(Animation singleAnimation in _animations)
		{
			singleAnimation.Stop();
			animationLength = singleAnimation.clip.length;
		}
		
		foreach(ParticleSystem singleParticleSystem in _particles)
		{
			singleParticleSystem.Stop();
			singleParticleSystem.renderer.enabled = false;
		}
	}
}
