/*
 * Camera shake contract: start it, step it each update on local and global camera transforms, and
 * stop it.
 */
using UnityEngine;

public interface CameraShake 
{
	void Shake();	
	void Update(CameraTransform localTransform, CameraTransform globalTransform);
	void StopBehaviour();
}
