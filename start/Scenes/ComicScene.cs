// The host's part: the Comic scene (GameManager.SCENE_COMIC): the viewer that plays the current map event's comic page by page
// (ComicStripController), then brings the map back.
using UnityEngine;

public static partial class Scenes
{
	static void Comic()
	{
		UICamera();
		UIManager();
		ComicStripController viewer = Child(null, "ComicStripController", new Vector3(0f, 0f, 10f)).AddComponent<ComicStripController>();
		viewer._page = Sprite<SimpleSprite>(viewer.transform, "Page", Vector3.zero);
		viewer._lblText = Label(viewer.transform, "LblText", new Vector3(0f, -0.7f, -0.1f), "");
		viewer._lblPageNumber = Label(viewer.transform, "LblPage", new Vector3(1.3f, -0.9f, -0.1f), "");
	}
}
