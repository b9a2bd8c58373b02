/*
 * Drives the startup download screen by listening to AppManager events: the version check,
 * download, load and unpack phases update the title, size text, description and progress bar,
 * while missing files, no connection, server errors, low space or app updates open a popup. For
 * popups that need an answer the handler first calls RequestConfirmation, and the button handlers
 * answer with Confirm only while AppManager is still waiting. Event handlers are attached in Start
 * and detached in OnDestroy. Popup buttons and the cancel button name their handler methods as
 * strings, so renaming those methods must be matched in the strings.
 */
using UnityEngine;
using System.Collections.Generic;

public class DownloadController : MonoBehaviour
{
	public UIProgressBar _progress;
	public SpriteText _text;
	public SpriteText _title;
	public SpriteText _desc;
	public UIButton _cancelButton;

	public PopupControl _popupPrefab;
	
	/// <summary>
	/// The single popup currently on screen; ShowPopup replaces it and ClosePopup destroys it.
	/// </summary>
	private PopupControl _popup;

	/// <summary>
	/// Byte total from DownloadStart, used as the denominator for download progress.
	/// </summary>
	private int _totalDownloadSize;
	/// <summary>
	/// Bundle count from LoadStart or UnpackStart, used as the denominator for load and unpack
	/// progress.
	/// </summary>
	private int _totalBundlesToLoad;

    [TextId]
    public string popupDownloadCancelConfirmTitle;
    [TextId]
    public string popupDownloadCancelConfirmText;
    [TextId]
    public string popupDownloadCancelConfirmButtonOne;
    [TextId]
    public string popupDownloadCancelConfirmButtonTwo;

    [TextId]
    public string checkingVersionText;

    [TextId]
    public string popupMissingFilesTitle;
    [TextId]
    public string popupMissingFilesText;
    [TextId]
    public string popupMissingFilesButtonOne;
    [TextId]
    public string popupNoInternetConnectionTitle;
    [TextId]
    public string popupNoInternetConnectionText;
    [TextId]
    public string popupNoInternetConnectionButtonOne;
    [TextId]
    public string popupServerConnectionErrorTitle;
    [TextId]
    public string popupServerConnectionErrorText;
    [TextId]
    public string popupServerConnectionButtonOne;
    [TextId]
    public string popupAppUpdateRequiredTitle;
    [TextId]
    public string popupAppUpdateRequiredText;
    [TextId]
    public string popupAppUpdateRequiredButtonOne;
    [TextId]
    public string popupAppUpdateAvailableTitle;
    [TextId]
    public string popupAppUpdateAvailableText;
    [TextId]
    public string popupAppUpdateAvailableButtonOne;
    [TextId]
    public string popupAppUpdateAvailableButtonTwo;

    [TextId]
    public string downloadingText;
    [TextId]
    public string loadingText;




	#region MonoBehaviour Callbacks	

    public void Awake()
    {
		// A culling mask of 0 makes the main camera render nothing until Start restores it.
		UIManager.mainCamera.cullingMask = 0;
		
		_cancelButton.Hide(true);
		// The button calls OnDownloadCancel on this component by name, so that private method must
		// keep its name.
		_cancelButton.scriptWithMethodToInvoke = this;
		_cancelButton.methodToInvoke = "OnDownloadCancel";

        _desc.Text = string.Empty;

        // Every text on this screen is looked up through LocaleManager, so the database is loaded
        // here if it is not loaded yet.
        if (!LocaleManager.Initialized)
        {
            LocaleManager.LoadDatabase(string.Empty);
        }
    }
	
	public void Start ()
    {
		
	    AppManager.Instance.UnpackStart += UnpackStart;
        AppManager.Instance.UnpackProgress += UnpackProgress;
        AppManager.Instance.NotEnoughSpace += NotEnoughSpace;
        AppManager.Instance.CheckingVersion += CheckingVersion;
        AppManager.Instance.MissingFiles += MissingFiles;
        AppManager.Instance.NoInternetConnection += NoInternetConnection;
        AppManager.Instance.ServerConnectionError += ServerConnectionError;
        AppManager.Instance.AppUpdate += AppUpdate;
        AppManager.Instance.DownloadingDatabase += DownloadingDatabase;
        AppManager.Instance.DownloadStart += DownloadStart;
        AppManager.Instance.DownloadProgress += DownloadProgress;
        AppManager.Instance.LoadStart += LoadStart;
        AppManager.Instance.LoadProgress += LoadProgress;
        AppManager.Instance.Started += Started;

        // Rendering resumes with only the layer of the camera's own GameObject; the shift turns
        // the layer number into a bit mask, e.g. layer 5 gives 32.
        UIManager.mainCamera.cullingMask = 1 << UIManager.mainCamera.gameObject.layer;
	}
	
	public void OnDestroy ()
    {
		// AppManager may already be gone during shutdown, in which case unsubscribing is skipped.
		if(AppManager.Instance != null)
		{
	        AppManager.Instance.UnpackStart -= UnpackStart;
		    AppManager.Instance.UnpackProgress -= UnpackProgress;
	        AppManager.Instance.NotEnoughSpace -= NotEnoughSpace;
	        AppManager.Instance.CheckingVersion -= CheckingVersion;
	        AppManager.Instance.MissingFiles -= MissingFiles;
	        AppManager.Instance.NoInternetConnection -= NoInternetConnection;
	        AppManager.Instance.ServerConnectionError -= ServerConnectionError;
	        AppManager.Instance.AppUpdate -= AppUpdate;
	        AppManager.Instance.DownloadingDatabase -= DownloadingDatabase;
	        AppManager.Instance.DownloadStart -= DownloadStart;
	        AppManager.Instance.DownloadProgress -= DownloadProgress;
	        AppManager.Instance.LoadStart -= LoadStart;
	        AppManager.Instance.LoadProgress -= LoadProgress;
	        AppManager.Instance.Started -= Started;
		}
	}
	#endregion MonoBehaviour Callbacks	
	
	#region Private methods
	
	/// <summary>
	/// Builds the popup data first, closes any earlier popup so only one is kept, then spawns the
	/// prefab at z 5 and hands it the data. Button actions are method names on this component; a
	/// null second label and action are passed through for one-button popups.
	/// </summary>
	private void ShowPopup(string title, string message, string buttonOneLabel, string buttonOneAction, string buttonTwoLabel, string buttonTwoAction)
	{
		PopupInfo popupInfo;
		popupInfo = new PopupInfo();
		popupInfo.SetTexts(title, message);
		popupInfo.SetButtonOne(buttonOneLabel, buttonOneAction, this);
		popupInfo.SetButtonTwo(buttonTwoLabel, buttonTwoAction, this);
		
		ClosePopup();
		_popup = Instantiate(_popupPrefab) as PopupControl;
		_popup.gameObject.transform.position = new Vector3(0,0,5);
		_popup.SetInfo(popupInfo);
	}

	private void ClosePopup()
	{
		if(_popup != null)
		{
			Destroy(_popup.gameObject);
			_popup = null;
		}
	}

    private void OnOK()
    {
        ClosePopup();
	    // Confirm is sent only if AppManager asked for an answer, so this handler also works for
	    // popups that did not call RequestConfirmation.
	    if (AppManager.Instance.IsWaitingUserConfirmation)
	    {
            AppManager.Instance.Confirm(AppManager.UserConfirmation.Ok);
        }
    }

    private void OnCancel()
    {
        ClosePopup();
	    if (AppManager.Instance.IsWaitingUserConfirmation)
	    {
            AppManager.Instance.Confirm(AppManager.UserConfirmation.Cancel);
        }
    }

    private void OnDownloadCancelConfirm()
    {
        ClosePopup();
        // No confirmation check here, since OnDownloadCancel opens its popup without calling
        // RequestConfirmation.
        AppManager.Instance.CancelDownload();
    }

    private void OnDownloadCancelReject()
    {
        ClosePopup();
    }

    private void OnNotification()
    {
        ClosePopup();
        if (AppManager.Instance.IsWaitingUserConfirmation)
        {
            AppManager.Instance.Confirm(AppManager.UserConfirmation.Ok);
            // The enabled preference is stored only when the answer is delivered; choosing No goes
            // through OnCancel and leaves it at Unanswered.
            PlayerPrefs.SetInt("PushNotificationEnabled", (int)NotificationStatus.Enabled);
        }
    }

	#endregion Private methods
	
	#region AppManager callbacks
    /// <summary>
    /// Runs only on first launch: it marks the notification preference as unanswered, holds
    /// AppManager for an answer and asks whether to enable notifications.
    /// </summary>
    private void Started()
    {
        if (!AJavaTools.Util.IsFirstLaunch())
        {
            return;
        }
        PlayerPrefs.SetInt("PushNotificationEnabled", (int)NotificationStatus.Unanswered);
        AppManager.Instance.RequestConfirmation();
        ShowPopup(LocaleManager.GetString("popupNotificationTitle"), LocaleManager.GetString("popupNotificationText"), "buttonYes", "OnNotification", "buttonNo", "OnCancel");
    }

    private void OnDownloadCancel()
    {
        ShowPopup(LocaleManager.GetString(popupDownloadCancelConfirmTitle), LocaleManager.GetString(popupDownloadCancelConfirmText), popupDownloadCancelConfirmButtonOne, "OnDownloadCancelConfirm", popupDownloadCancelConfirmButtonTwo, "OnDownloadCancelReject");
    }

    private void NotEnoughSpace()
	{
		AppManager.Instance.RequestConfirmation();
        ShowPopup(LocaleManager.GetString("popupNotEnoughSpaceTitle"), LocaleManager.GetString("popupNotEnoughSpaceText"), "buttonOk", "OnOK", null, null);
	}
	
	private void CheckingVersion()
	{
		_title.Text = LocaleManager.GetString(checkingVersionText);
		_text.Text = "";
        _desc.Text = "";

		// The cancel button's visibility follows whether AppManager currently allows cancelling.
		_cancelButton.Hide(!AppManager.Instance.CanCancelDownload);
	}

	private void MissingFiles()
	{
        AppManager.Instance.RequestConfirmation();
        ShowPopup(LocaleManager.GetString(popupMissingFilesTitle), LocaleManager.GetString(popupMissingFilesText), popupMissingFilesButtonOne, "OnOK", null, null);
	}

	private void NoInternetConnection()
	{
        AppManager.Instance.RequestConfirmation();
        ShowPopup(LocaleManager.GetString(popupNoInternetConnectionTitle), LocaleManager.GetString(popupNoInternetConnectionText), popupNoInternetConnectionButtonOne, "OnOK", null, null);
    }
	
	private void ServerConnectionError()
	{
        AppManager.Instance.RequestConfirmation();
        ShowPopup(LocaleManager.GetString(popupServerConnectionErrorTitle), LocaleManager.GetString(popupServerConnectionErrorText), popupServerConnectionButtonOne, "OnOK", null, null);
	}
	
	/// <summary>
	/// A required update offers only an OK button, while an optional one adds a second button that
	/// answers Cancel.
	/// </summary>
	private void AppUpdate(string newVersion, bool required)
	{
		if (required)
		{
			AppManager.Instance.RequestConfirmation();
            ShowPopup(LocaleManager.GetString(popupAppUpdateRequiredTitle), LocaleManager.GetString(popupAppUpdateRequiredText), popupAppUpdateRequiredButtonOne, "OnOK", null, null);
		}
		else
		{
            AppManager.Instance.RequestConfirmation();
            ShowPopup(LocaleManager.GetString(popupAppUpdateAvailableTitle), LocaleManager.GetString(popupAppUpdateAvailableText), popupAppUpdateAvailableButtonOne, "OnOK", popupAppUpdateAvailableButtonTwo, "OnCancel");
		}
	}

	private void DownloadingDatabase(string databaseId)
	{
        _title.Text = LocaleManager.GetString(downloadingText);

        if (AppManager.Instance.CanCancelDownload)
        {
            _cancelButton.Hide(false);
        }
    }
	
	private void DownloadStart(AssetBundlesDatabase database, List<AssetBundlesDatabase.BundleData> bundlesToDownload, int totalDownloadSize)
	{
		// Shows the size of the whole download in readable units through FormatBytes.
		_text.Text = FormatBytes(totalDownloadSize);
		_totalDownloadSize = totalDownloadSize;
	}
	
	private void DownloadProgress(int bundleCounter, int totalDownloadedBytes)
	{
		// The check avoids dividing by zero and the float cast avoids integer division, e.g. 250
		// of 1000 bytes gives 0.25.
		if (_totalDownloadSize > 0)
		{
			_progress.Value = (float) totalDownloadedBytes / _totalDownloadSize;
		}
	}
	
	private void LoadStart(AssetBundlesDatabase database)
	{
		_title.Text = LocaleManager.GetString(loadingText);
		
		_text.Text = "";
        _desc.Text = "";


		// From here progress counts bundles instead of bytes, and the cancel button is hidden for
		// this phase.
		_totalBundlesToLoad = database.Bundles.Count;
	    _cancelButton.Hide(true);
	    
	}
	
	private void LoadProgress(int bundleCounter)
	{
		if (_totalBundlesToLoad > 0)
		{
			_progress.Value = (float) bundleCounter / _totalBundlesToLoad;
		}
	}

    private void UnpackStart(AssetBundlesDatabase database)
    {
        _title.Text = LocaleManager.GetString("unpackText");

        _text.Text = "";
        _desc.Text = LocaleManager.GetString("unpackDesc");


        _totalBundlesToLoad = database.Bundles.Count;
        _cancelButton.Hide(true);

    }

    private void UnpackProgress(int bundleCounter)
    {
        if (_totalBundlesToLoad > 0)
        {
            _progress.Value = (float)bundleCounter / _totalBundlesToLoad;
        }
        // The unpack description is cleared once progress passes 0.98, e.g. 50 of 51 bundles gives
        // about 0.9804.
        if (_progress.Value > 0.98)
        {
            _desc.Text = "";
        }
    }

	/// <summary>
	/// Each unit starts at 512 of the one below, so a value never shows under 0.5 of its unit: 700
	/// gives "0.7 KB", and 1,572,864 becomes 1536 after one division, then "1.5 MB". Negative sizes
	/// give an empty string.
	/// </summary>
	private string FormatBytes(int b)
	{
		if (b < 0) return string.Empty;
		if (b < 512) return string.Format("{0} B", b);
		if (b < 512 * 1024) return string.Format("{0:0.0} KB", b / 1024d);
		// Integer division drops the bytes below a whole kilobyte before the MB and GB steps.
		b /= 1024;
		if (b < 512 * 1024) return string.Format("{0:0.0} MB", b / 1024d);
		b /= 1024;
		return string.Format("{0:0.00} GB", b / 1024d);
	}	
	#endregion AppManager callbacks
}
