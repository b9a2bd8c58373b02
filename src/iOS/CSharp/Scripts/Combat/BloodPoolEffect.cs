/*
 * Shows the blood-pool mesh at a given node and plays its spread clip. Fade plays a separate clip,
 * and Restart hides the mesh and stops its animation until the next Play.
 */
using UnityEngine;

public class BloodPoolEffect : MonoBehaviour {

	public GameObject _bloodPoolMesh;
	public AnimationClip _bloodPoolAnimation;
    public AnimationClip _bloodPoolFadeAnimation;

	public void Play(Transform bloodPoolNode) {
		transform.position = bloodPoolNode.position;
		_bloodPoolMesh.renderer.enabled = true;
		_bloodPoolMesh.animation.Play(_bloodPoolAnimation.name);
	}

	public void Restart() {
		_bloodPoolMesh.renderer.enabled = false;
		_bloodPoolMesh.animation.Stop();
	}

    public void Fade(){
        _bloodPoolMesh.animation.Play(_bloodPoolFadeAnimation.name);
    }
}
