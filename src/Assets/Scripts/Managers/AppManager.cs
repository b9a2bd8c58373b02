using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

/// <summary>
/// Boot-screen manager: the build's identity, the game server's address and the version check
/// run before the game starts. All the game's data ships inside the build, so no asset bundle
/// is downloaded: once the check ends (and any question the boot screen asked is answered),
/// AppManager tells GameManager to start the game.
/// </summary>
public class AppManager : MonoBehaviour
{
	public const string BUILD_ID = "1";
	public const string APP_VERSION = "1.0";

	// file on the game server that names the latest version: "/version_<BuildId>"
	private const string VERSION_FILE = "/version_";
	private const string VERSION_KEY = "version";
	private const string REQUIRED_VERSION_KEY = "required";
	private const string UPDATE_URL_KEY = "url";
	private const string BUNDLES_KEY = "bundles";

	// free bytes the data folder needs (the save file and the settings)
	private const long MIN_FREE_BYTES = 1024 * 1024;

	public class BuildInfoData
	{
		private string _buildId;
		private string _appVersion;

		public BuildInfoData(string buildId, string appVersion)
		{
			_buildId = buildId;
			_appVersion = appVersion;
		}

		public string BuildId { get { return _buildId; } }
		public string AppVersion { get { return _appVersion; } }
	}

	public enum UpdateErrorType
	{
		None,
		NoInternetConnection,
		ServerConnectionError,
		Cancelled
	}

	public enum UserConfirmation
	{
		Ok,
		Cancel
	}

	#region Events
	public Action CheckingVersion;
	public Action<bool> CheckingVersionCompleted;
	public Action NoInternetConnection;
	public Action ServerConnectionError;
	public Action<string, bool> AppUpdate;
	public Action AppWillRestart;
	public Action MissingFiles;
	public Action NotEnoughSpace;
	public Action<string> DownloadingDatabase;
	public Action<AssetBundlesDatabase, List<AssetBundlesDatabase.BundleData>, int> DownloadStart;
	public Action<int, int> DownloadProgress;
	public Action<AppManager.UpdateErrorType> DonwloadBundleFinished;
	public Action<AssetBundlesDatabase> UnpackStart;
	public Action<int> UnpackProgress;
	public Action<AssetBundlesDatabase> LoadStart;
	public Action<int> LoadProgress;
	public Action<AssetBundlesDatabase> LoadEnd;
	public Action Started;
	#endregion

	private static AppManager _instance = null;

	private BuildInfoData _buildInfo;
	private string _updateUrl = string.Empty;
	private bool _waitingUserConfirmation = false;
	private UserConfirmation _userConfirmation = UserConfirmation.Ok;
	private bool _requestInFlight = false;
	private bool _cancelled = false;
	private string _latestAssetBundlesId = null;
	private AssetBundlesDatabase _assetBundlesDatabase;

	public static AppManager Instance
	{
		get
		{
			if (_instance == null || !_instance)
			{
				_instance = FindObjectOfType(typeof(AppManager)) as AppManager;
			}
			return _instance;
		}
	}

	public BuildInfoData BuildInfo
	{
		get
		{
			if (_buildInfo == null)
			{
				_buildInfo = new BuildInfoData(BUILD_ID, APP_VERSION);
			}
			return _buildInfo;
		}
	}

	// base address of the game server (timed events, welcome back, version check): the setting GAME_UPDATE_URL
	public string UpdateUrl
	{
		get { return _updateUrl; }
	}

	// the build carries its data itself: no asset bundles are loaded
	public string LoadedAssetBundlesId
	{
		get { return null; }
	}

	public string LoadedAssetBundlesVariant
	{
		get { return null; }
	}

	// the bundles id the game server names as the latest (null until the check has read it)
	public string LatestAssetBundlesId
	{
		get { return _latestAssetBundlesId; }
	}

	public bool IsWaitingUserConfirmation
	{
		get { return _waitingUserConfirmation; }
	}

	// the version request is the only download there is; it can be cancelled while in flight
	public bool CanCancelDownload
	{
		get { return _requestInFlight; }
	}

	private void Awake()
	{
		_instance = this;
		DontDestroyOnLoad(gameObject);

		string url = Environment.GetEnvironmentVariable("GAME_UPDATE_URL");
		_updateUrl = string.IsNullOrEmpty(url) ? string.Empty : url.TrimEnd('/');

		_assetBundlesDatabase = ScriptableObject.CreateInstance<AssetBundlesDatabase>();
	}

	private void Start()
	{
		StartCoroutine(CheckVersionAndStart());
	}

	private void OnDestroy()
	{
		if (_instance == this)
		{
			_instance = null;
		}
	}

	/// <summary>The boot screen asks the player something; the check waits for Confirm.</summary>
	public void RequestConfirmation()
	{
		_waitingUserConfirmation = true;
	}

	public void Confirm(UserConfirmation confirmation)
	{
		_userConfirmation = confirmation;
		_waitingUserConfirmation = false;
	}

	public void CancelDownload()
	{
		if (_requestInFlight)
		{
			_cancelled = true;
		}
	}

	private IEnumerator CheckVersionAndStart()
	{
		// one frame, so that the boot screen has subscribed in its Start
		yield return null;

		// the save needs room on the device: the player frees some and confirms
		if (!HasEnoughSpace())
		{
			if (NotEnoughSpace != null)
			{
				NotEnoughSpace();
			}
			while (_waitingUserConfirmation)
			{
				yield return null;
			}
		}

		UpdateErrorType error = UpdateErrorType.None;
		Dictionary<string, string> versionInfo = null;

		if (Application.internetReachability == NetworkReachability.NotReachable)
		{
			if (CheckingVersion != null)
			{
				CheckingVersion();
			}
			error = UpdateErrorType.NoInternetConnection;
		}
		else if (string.IsNullOrEmpty(_updateUrl))
		{
			if (CheckingVersion != null)
			{
				CheckingVersion();
			}
			Debug.LogWarning("AppManager: GAME_UPDATE_URL is not set, the game server can't be reached");
			error = UpdateErrorType.ServerConnectionError;
		}
		else
		{
			string versionUrl = _updateUrl + VERSION_FILE + WWW.EscapeURL(BuildInfo.BuildId);
			_cancelled = false;
			_requestInFlight = true;
			// raised while the request is in flight, so that the boot screen offers to cancel it
			if (CheckingVersion != null)
			{
				CheckingVersion();
			}
			using (WWW www = new WWW(versionUrl))
			{
				while (!www.isDone && !_cancelled)
				{
					yield return null;
				}
				_requestInFlight = false;

				if (_cancelled)
				{
					error = UpdateErrorType.Cancelled;
				}
				else if (!string.IsNullOrEmpty(www.error))
				{
					// no reply at all: no connection; a reply with an error status: the server failed
					Debug.LogWarning("AppManager: version check failed: " + www.error);
					error = www.responseHeaders.ContainsKey("STATUS") ? UpdateErrorType.ServerConnectionError : UpdateErrorType.NoInternetConnection;
				}
				else
				{
					versionInfo = ParseVersionFile(www.text);
					versionInfo.TryGetValue(BUNDLES_KEY, out _latestAssetBundlesId);
				}
			}
			// the request is over: the boot screen no longer offers to cancel it
			if (CheckingVersion != null)
			{
				CheckingVersion();
			}
		}

		bool completed = (error == UpdateErrorType.None);
		if (CheckingVersionCompleted != null)
		{
			CheckingVersionCompleted(completed);
		}

		if (error == UpdateErrorType.NoInternetConnection && NoInternetConnection != null)
		{
			NoInternetConnection();
		}
		else if (error == UpdateErrorType.ServerConnectionError && ServerConnectionError != null)
		{
			ServerConnectionError();
		}

		while (_waitingUserConfirmation)
		{
			yield return null;
		}

		if (versionInfo != null)
		{
			string latestVersion;
			string requiredVersion;
			string updateUrl;
			versionInfo.TryGetValue(VERSION_KEY, out latestVersion);
			versionInfo.TryGetValue(REQUIRED_VERSION_KEY, out requiredVersion);
			versionInfo.TryGetValue(UPDATE_URL_KEY, out updateUrl);

			bool required = !string.IsNullOrEmpty(requiredVersion) && IsNewer(requiredVersion, BuildInfo.AppVersion);
			bool available = required || (!string.IsNullOrEmpty(latestVersion) && IsNewer(latestVersion, BuildInfo.AppVersion));

			if (available)
			{
				_userConfirmation = UserConfirmation.Ok;
				if (AppUpdate != null)
				{
					AppUpdate(required ? requiredVersion : latestVersion, required);
				}

				while (_waitingUserConfirmation)
				{
					yield return null;
				}

				if (_userConfirmation == UserConfirmation.Ok && !string.IsNullOrEmpty(updateUrl))
				{
					Application.OpenURL(updateUrl);
				}

				if (required)
				{
					// this version may not be played any more: the app closes for the update
					if (AppWillRestart != null)
					{
						AppWillRestart();
					}
					Application.Quit();
					yield break;
				}
			}
		}

		// the data is inside the build: the bundle database to load is empty
		if (LoadStart != null)
		{
			LoadStart(_assetBundlesDatabase);
		}
		if (LoadEnd != null)
		{
			LoadEnd(_assetBundlesDatabase);
		}

		if (Started != null)
		{
			Started();
		}

		while (_waitingUserConfirmation)
		{
			yield return null;
		}

		if (GameManager.Instance != null)
		{
			GameManager.Instance.StartGame();
		}
		else
		{
			Debug.LogError("AppManager: no GameManager to start the game");
		}
	}

	// the free space of the data folder's drive against the room the save and settings need
	private bool HasEnoughSpace()
	{
		try
		{
			DriveInfo drive = new DriveInfo(Path.GetFullPath(Application.persistentDataPath));
			return drive.AvailableFreeSpace >= MIN_FREE_BYTES;
		}
		catch (Exception ex)
		{
			// a drive the system can't describe is not reported as full
			Debug.LogWarning("AppManager: free space unknown: " + ex.Message);
			return true;
		}
	}

	// lines "key=value": version (latest), required (oldest version still allowed), url (update page), bundles (latest bundles id)
	private Dictionary<string, string> ParseVersionFile(string text)
	{
		Dictionary<string, string> values = new Dictionary<string, string>();
		if (string.IsNullOrEmpty(text))
		{
			return values;
		}

		string[] lines = text.Split(new char[] { '\n', '\r' }, StringSplitOptions.RemoveEmptyEntries);
		foreach (string line in lines)
		{
			int separator = line.IndexOf('=');
			if (separator <= 0)
			{
				continue;
			}
			string key = line.Substring(0, separator).Trim().ToLowerInvariant();
			string value = line.Substring(separator + 1).Trim();
			values[key] = value;
		}
		return values;
	}

	private static bool IsNewer(string version, string than)
	{
		Version a;
		Version b;
		if (Version.TryParse(version, out a) && Version.TryParse(than, out b))
		{
			return a > b;
		}
		return string.CompareOrdinal(version, than) > 0;
	}
}
