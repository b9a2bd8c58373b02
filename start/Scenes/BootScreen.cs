// The host's part: the boot screen of the Boot scene, DownloadController with the labels, progress bar and cancel button it
// reads, the popup it clones for its questions, and the ids of its texts (src/Data/Strings_en.txt).
using UnityEngine;

public static partial class Scenes
{
	static void BootScreen()
	{
		// The screen sits 10 units deep and is built inactive, so the controller's Awake runs only
		// after all its fields below are set.
		GameObject go = Child(null, "DownloadController", new Vector3(0f, 0f, 10f));
		go.SetActive(false);
		Transform t = go.transform;
		DownloadController boot = go.AddComponent<DownloadController>();
		// The three labels start empty and are stacked 0.2 apart, from the title down to the
		// description.
		boot._title = Label(t, "Title", new Vector3(0f, 0.3f, 0f), "");
		boot._text = Label(t, "Text", new Vector3(0f, 0.1f, 0f), "");
		boot._desc = Label(t, "Desc", new Vector3(0f, -0.1f, 0f), "");
		boot._progress = Child(t, "Progress", new Vector3(0f, -0.3f, 0f)).AddComponent<UIProgressBar>();
		boot._cancelButton = Button(t, "ButtonCancel", new Vector3(0f, -0.5f, 0f), null, null);
		// The controller keeps the popup's PopupControl component, not the popup's GameObject.
		boot._popupPrefab = Asset<GameObject>(Prefabs.Popup).GetComponent<PopupControl>();

		// These are text ids, not texts; the button ids are the shared ones the Boot scene also
		// gives the popup and buy managers.
		boot.checkingVersionText = "checkingVersionText";
		boot.downloadingText = "downloadingText";
		boot.loadingText = "loadingText";
		boot.popupDownloadCancelConfirmTitle = "popupDownloadCancelConfirmTitle";
		boot.popupDownloadCancelConfirmText = "popupDownloadCancelConfirmText";
		boot.popupDownloadCancelConfirmButtonOne = "buttonYes";
		boot.popupDownloadCancelConfirmButtonTwo = "buttonNo";
		boot.popupMissingFilesTitle = "popupMissingFilesTitle";
		boot.popupMissingFilesText = "popupMissingFilesText";
		boot.popupMissingFilesButtonOne = "buttonOk";
		boot.popupNoInternetConnectionTitle = "popupNoInternetConnectionTitle";
		boot.popupNoInternetConnectionText = "popupNoInternetConnectionText";
		boot.popupNoInternetConnectionButtonOne = "buttonOk";
		boot.popupServerConnectionErrorTitle = "popupServerConnectionErrorTitle";
		boot.popupServerConnectionErrorText = "popupServerConnectionErrorText";
		boot.popupServerConnectionButtonOne = "buttonOk";
		// A required update offers only one button, "buttonUpdate".
		boot.popupAppUpdateRequiredTitle = "popupAppUpdateRequiredTitle";
		boot.popupAppUpdateRequiredText = "popupAppUpdateRequiredText";
		boot.popupAppUpdateRequiredButtonOne = "buttonUpdate";
		// An available update adds "buttonLater" as a second button, so the player can skip it.
		boot.popupAppUpdateAvailableTitle = "popupAppUpdateAvailableTitle";
		boot.popupAppUpdateAvailableText = "popupAppUpdateAvailableText";
		boot.popupAppUpdateAvailableButtonOne = "buttonUpdate";
		boot.popupAppUpdateAvailableButtonTwo = "buttonLater";
		// Activated last, once every field is in place.
		go.SetActive(true);
	}
}
