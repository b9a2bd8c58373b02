/*
 * Contract for a camera behaviour stepped each update against local and global camera transforms.
 */
using UnityEngine;

public interface ICameraBehaviour {
	
	void Update(CameraTransform localTransform, CameraTransform globalTransform); 
	
	
}
