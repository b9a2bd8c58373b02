using UnityEngine;

/// <summary>
/// Small helpers on objects and transforms.
/// </summary>
public static class Utils
{
	private const string UI_CAMERA_TAG = "UICamera";

	/// <summary>
	/// Destroys the object if there is one.
	/// </summary>
	public static void SafeDestroy(Object obj)
	{
		if (obj != null)
		{
			Object.Destroy(obj);
		}
	}

	/// <summary>
	/// Puts the transform at its parent's origin: no local move, turn or scale.
	/// </summary>
	public static void ResetXform(Transform t)
	{
		t.localPosition = Vector3.zero;
		t.localRotation = Quaternion.identity;
		t.localScale = Vector3.one;
	}

	/// <summary>
	/// Makes the child a child of the parent, placed at the parent's origin.
	/// </summary>
	public static void SetParent(Transform child, Transform parent)
	{
		child.parent = parent;
		ResetXform(child);
	}

	/// <summary>
	/// Where a point of the 3D scene seen by the main camera shows on the UI
	/// camera (the camera tagged "UICamera"), as a point of the UI's world.
	/// </summary>
	public static Vector3 GetUIPosFrom3DPoint(Transform t)
	{
		GameObject uiCameraObject = GameObject.FindGameObjectWithTag(UI_CAMERA_TAG);
		Camera uiCamera = uiCameraObject != null ? uiCameraObject.GetComponent<Camera>() : null;
		return GetUIPosFrom3DPointWorldMap(t.position, uiCamera);
	}

	/// <summary>
	/// Where a point of the 3D scene seen by the main camera shows on the given
	/// UI camera, as a point of the UI's world (on the UI camera's near plane).
	/// </summary>
	public static Vector3 GetUIPosFrom3DPointWorldMap(Vector3 pos, Camera uiCamera)
	{
		Camera mainCamera = Camera.main;
		if (mainCamera == null || uiCamera == null)
		{
			return pos;
		}

		Vector3 screenPos = mainCamera.WorldToScreenPoint(pos);
		screenPos.z = uiCamera.nearClipPlane;
		return uiCamera.ScreenToWorldPoint(screenPos);
	}
}
