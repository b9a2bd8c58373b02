using UnityEngine;

/**
 * The player's options, kept in PlayerPrefs and saved when set.
 */
public class SettingsManager
{
	// PlayerPrefs keys
	private const string BGMKey = "BGMEnabled";
	private const string SFXKey = "SFXEnabled";
	private const string CrowdFeedbackKey = "CrowdFeedback";
	private const string BuyingConfirmationKey = "BuyingConfirmation";
	private const string PushNotificationsKey = "PushNotificationEnabled";
	private const string ViolenceKey = "ViolenceEnabled";
	
	// values of the "ViolenceEnabled" key (0: never set)
	private const int ViolenceAllowed = 1;
	private const int ViolenceNotAllowed = 2;
	
	// the instance
	private static SettingsManager _instance;
	
	// constructor
	private SettingsManager()
	{
		EnsureViolenceDefault();
	}
	
	/**
	 * Gets the settings.
	 */
	public static SettingsManager Instance
	{
		get
		{
			if(_instance == null)
			{
				_instance = new SettingsManager();
			}
			
			return _instance;
		}
	}
	
	/**
	 * Whether the background music plays (default on).
	 */
	public bool BGMEnabled
	{
		get { return GetFlag(BGMKey); }
		set { SetFlag(BGMKey, value); }
	}
	
	/**
	 * Whether the sound effects play (default on).
	 */
	public bool SFXEnabled
	{
		get { return GetFlag(SFXKey); }
		set { SetFlag(SFXKey, value); }
	}
	
	/**
	 * Whether the crowd reacts to the fight (default on).
	 */
	public bool CrowdFeedback
	{
		get { return GetFlag(CrowdFeedbackKey); }
		set { SetFlag(CrowdFeedbackKey, value); }
	}
	
	/**
	 * Whether a purchase asks for confirmation (default on).
	 */
	public bool BuyingConfirmation
	{
		get { return GetFlag(BuyingConfirmationKey); }
		set { SetFlag(BuyingConfirmationKey, value); }
	}
	
	/**
	 * Whether notifications are sent: only when the player enabled them (they are enabled until
	 * the player is asked; an unanswered question counts as no).
	 */
	public bool PushNotificationsEnabled
	{
		get
		{
			return PlayerPrefs.GetInt(PushNotificationsKey, (int) NotificationStatus.Enabled) == (int) NotificationStatus.Enabled;
		}
		set
		{
			PlayerPrefs.SetInt(PushNotificationsKey, (int) (value ? NotificationStatus.Enabled : NotificationStatus.Disabled));
			PlayerPrefs.Save();
		}
	}
	
	/**
	 * Whether blood and gore are shown (PlayerPrefs "ViolenceEnabled": 1 allowed, 2 not; allowed
	 * unless set otherwise).
	 */
	public bool ViolenceEnabled
	{
		get
		{
			EnsureViolenceDefault();
			return PlayerPrefs.GetInt(ViolenceKey) == ViolenceAllowed;
		}
	}
	
	// writes the violence default, so that the readers of the key agree with this class
	private void EnsureViolenceDefault()
	{
		int violence = PlayerPrefs.GetInt(ViolenceKey, 0);
		
		if(violence != ViolenceAllowed && violence != ViolenceNotAllowed)
		{
			PlayerPrefs.SetInt(ViolenceKey, ViolenceAllowed);
			PlayerPrefs.Save();
		}
	}
	
	// reads an on/off option, on by default
	private bool GetFlag(string key)
	{
		return PlayerPrefs.GetInt(key, 1) != 0;
	}
	
	// writes an on/off option and saves it
	private void SetFlag(string key, bool value)
	{
		PlayerPrefs.SetInt(key, value ? 1 : 0);
		PlayerPrefs.Save();
	}
}
