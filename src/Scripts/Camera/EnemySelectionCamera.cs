/*
 * Drives the camera through an idle behaviour: each frame the controller's local transform is
 * cleared, then the idle behaviour gets it along with the global transform.
 */
using UnityEngine;

public class EnemySelectionCamera : MonoBehaviour
{
	CameraController _controller;

	public void Awake()
	{
		_controller = GetComponent<CameraController>();
	}

	public IdleCameraBehaviour _idleCamera;

	public void ExecuteIdle(IdleCameraBehaviour.IdleConfig id)
	{
		_idleCamera.Start(id);
	}

	public void Update()
	{
		_controller.LocalTransform.Reset();
		_idleCamera.Update(_controller.LocalTransform, _controller.GlobalTransform);
	}

	public void Reset(CameraController _controller)
	{
		_controller.LocalTransform.Reset();
		_idleCamera.StopBehaviour();
	}
}
