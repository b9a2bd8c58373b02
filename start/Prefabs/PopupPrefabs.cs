// The host's part: the popup windows PopupManager shows, one for each of its popup types (PopupSmall, PopupMedium, ... in PopupType
// order), brought in by WindowManager: title, message, icon, up to three buttons and a cancel button; the loading popup has only its
// text, and the purchase popup also suggests currency packs (CurrencySugestionController). "Popup" is the plain one the boot screen clones.
using UnityEngine;

public static partial class Prefabs
{
	public const string Popup = "Popup";

	// The prefab's name for a popup type.
	public static string PopupOf(PopupManager.PopupType type)
	{
		return "Popup" + type;
	}

	static void Popups()
	{
		Register(Popup, delegate { return PopupWindow(Popup); });
		for (int i = 0; i < (int)PopupManager.PopupType.NumberOfPopupTypes; i++)
		{
			PopupManager.PopupType type = (PopupManager.PopupType)i;
			string name = PopupOf(type);
			if (type == PopupManager.PopupType.Loading)
				Register(name, delegate { return LoadingPopup(name); });
			else if (type == PopupManager.PopupType.Purchase)
				Register(name, delegate { return PurchasePopup(name); });
			else
				Register(name, delegate { return PopupWindow(name); });
		}
	}

	static GameObject PopupWindow(string name)
	{
		UIPanel panel = Scenes.Panel(null, name, Vector3.zero);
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
	}

	// The loading popup: a text, no buttons (PopupManager brings it in without setting it up).
	static GameObject LoadingPopup(string name)
	{
		UIPanel panel = Scenes.Panel(null, name, Vector3.zero);
		PopupControl popup = panel.gameObject.AddComponent<PopupControl>();
		popup._animatedPanels = new UIPanel[] { panel };
		popup._msgLabel = Scenes.Label(panel.transform, "Message", Vector3.zero, "Loading...");
		return panel.gameObject;
	}

	// The purchase popup: the popup with the two currency packs suggested for a purchase the player can't pay (BuyHelper).
	static GameObject PurchasePopup(string name)
	{
		GameObject go = PopupWindow(name);
		Transform t = go.transform;
		CurrencySugestionController suggestion = go.AddComponent<CurrencySugestionController>();
		suggestion._itemName = Scenes.Label(t, "ItemName", new Vector3(0f, 0.3f, -0.1f), "");
		suggestion._anchor1 = Scenes.Child(t, "Suggestion1", new Vector3(-0.4f, 0f, -0.1f)).transform;
		suggestion._anchor2 = Scenes.Child(t, "Suggestion2", new Vector3(0.4f, 0f, -0.1f)).transform;
		suggestion._btnClose = Scenes.Button(t, "ButtonClose", new Vector3(0.6f, 0.4f, -0.1f), null, null);
		return go;
	}
}
