using UnityEngine;

/// <summary>
/// A shadow blob under a foot: follows the target over the ground plane.
/// </summary>
public class BlobShadow : MonoBehaviour
{
	private Transform _target;
	private float _groundY;

	public void Init(Transform target, float groundY)
	{
		_target = target;
		_groundY = groundY;
		Follow();
	}

	void LateUpdate()
	{
		Follow();
	}

	private void Follow()
	{
		if (_target == null)
		{
			return;
		}

		Vector3 targetPosition = _target.position;
		transform.position = new Vector3(targetPosition.x, _groundY, targetPosition.z);
	}
}
