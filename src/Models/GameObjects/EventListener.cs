using UnityEngine;

/// <summary>
/// Sits on a fighter's model and passes the model's animation events (called by
/// name) on to the fighter that owns the model: its controller and its sounds.
/// </summary>
public class EventListener : MonoBehaviour
{
	private bool _isPlayer;
	private PlayerController _playerController;
	private EnemyController _enemyController;

	public bool IsPlayer
	{
		set
		{
			_isPlayer = value;
			ClearMemory();
		}
	}

	/// <summary>
	/// Forgets the owner (it is looked up again when an event comes).
	/// </summary>
	public void ClearMemory()
	{
		_playerController = null;
		_enemyController = null;
	}

	// Animation event: "ReleaseRightHand", "ReleaseLeftHand", "AttachRightHand", "AttachLeftHand"
	public void ChangeNode(string nodeToChange)
	{
		if (_isPlayer)
		{
			PlayerController player = GetPlayer();
			if (player != null)
			{
				player.ChangeNode(nodeToChange);
			}
		}
		else
		{
			EnemyController enemy = GetEnemy();
			if (enemy != null)
			{
				enemy.ChangeNode(nodeToChange);
			}
		}
	}

	// Animation event of the enemy's death animations
	public void LoseHead()
	{
		EnemyController enemy = _isPlayer ? null : GetEnemy();
		if (enemy != null)
		{
			enemy.LoseHead();
		}
	}

	// Animation event of the enemy's death animations: "Neck", "Head"
	public void BloodSpill(string bodyPart)
	{
		EnemyController enemy = _isPlayer ? null : GetEnemy();
		if (enemy != null)
		{
			enemy.BloodSpill(bodyPart);
		}
	}

	// Animation event: a sound of the fighter's banks by name ("Weak0", "Strong1", "Miss2"...)
	public void PlayEventClip(string clipName)
	{
		if (_isPlayer)
		{
			PlayerController player = GetPlayer();
			if (player != null && player.SoundController != null)
			{
				player.SoundController.PlayEventClip(clipName);
			}
		}
		else
		{
			EnemyController enemy = GetEnemy();
			if (enemy != null && enemy.SoundController != null)
			{
				enemy.SoundController.PlayEventClip(clipName);
			}
		}
	}

	private PlayerController GetPlayer()
	{
		if (_playerController == null)
		{
			_playerController = FindInParents<PlayerController>();
		}
		return _playerController;
	}

	private EnemyController GetEnemy()
	{
		if (_enemyController == null)
		{
			_enemyController = FindInParents<EnemyController>();
		}
		return _enemyController;
	}

	private T FindInParents<T>() where T : Component
	{
		for (Transform node = transform; node != null; node = node.parent)
		{
			T component = node.GetComponent<T>();
			if (component != null)
			{
				return component;
			}
		}
		return null;
	}
}
