using UnityEngine;

/// <summary>
/// The fight's clock (added to the CombatController object). DeltaTime follows the
/// game's time scale (slowdowns); RealDeltaTime is the frame's time without the
/// slowdowns. Both are zero while the fight is paused.
/// </summary>
public class CombatTime : MonoBehaviour
{
	private bool _paused = false;

	public float DeltaTime
	{
		get
		{
			if (_paused)
			{
				return 0.0f;
			}
			return Time.deltaTime;
		}
	}

	public float RealDeltaTime
	{
		get
		{
			if (_paused || Time.timeScale <= 0.0f)
			{
				return 0.0f;
			}
			return Time.deltaTime / Time.timeScale;
		}
	}

	public void Pause()
	{
		_paused = true;
	}

	public void Resume()
	{
		_paused = false;
	}

	public void Restart()
	{
		_paused = false;
	}
}
