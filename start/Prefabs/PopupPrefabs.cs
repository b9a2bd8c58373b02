// The host's part: the popup window PopupManager shows for each of its popup types (title, message, icon, up to three buttons and a
// cancel button), brought in by WindowManager.
using UnityEngine;

public static partial class Prefabs
{
	public const string Popup = "Popup";

	static void Popups()
	{
		Register(Popup, delegate
		{
			UIPanel panel = Scenes.Panel(null, Popup, Vector3.zero);
			Transform t = panel.transform;
			PopupControl popup = panel.gameObject.AddComponent<PopupControl>();
			popup._animatedPanels = new UIPanel[] { panel };
			popup._titleLabel = Scenes.Label(t, "Title", new Vector3(0f, 0.4f, -0.1f), "");
			popup._msgLabel = Scenes.Label(t, "Message", new Vector3(0f, 0.2f, -0.1f), "");
			popup._iconAnchor = Scenes.Child(t, "Icon", new Vector3(0f, 0f, -0.1f)).transform;
			popup._buttonOne = Scenes.Button(t, "ButtonOne", new Vector3(-0.3f, -0.4f, -0.1f), null, null);
			popup._buttonOneLabel = Scenes.Label(popup._buttonOne.transform, "Label", Vector3.zero, "");
			popup._buttonTwo = Scenes.Button(t, "ButtonTwo", new Vector3(0.3f, -0.4f, -0.1f), null, null);
			popup._buttonTwoLabel = Scenes.Label(popup._buttonTwo.transform, "Label", Vector3.zero, "");
			popup._buttonThree = Scenes.Button(t, "ButtonThree", new Vector3(0f, -0.6f, -0.1f), null, null);
			popup._buttonThreeLabel = Scenes.Label(popup._buttonThree.transform, "Label", Vector3.zero, "");
			popup._buttonCancel = Scenes.Button(t, "ButtonCancel", new Vector3(0.6f, 0.5f, -0.1f), null, null);
			return panel.gameObject;
		});
	}
}
