using UnityEngine;

/// <summary>
/// Pressing K opens the assigned window so its UI animation can be checked.
/// </summary>
public class TestUIAnimationController : MonoBehaviour {
	
	public GameObject _windowToTest;
	
	// Update is called once per frame
	void Update () {
		if(Input.GetKeyDown(KeyCode.K)) {
			WindowManager.Instance.CreateWindow(_windowToTest);
		}
	}
}
