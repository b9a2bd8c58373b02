/*
 * Shows native Android alerts: a localized rate-the-app prompt whose answer goes to the
 * GameManager object's OnRateMeAlert method, and an alert with one button. Init must run before
 * ShowReviewRequest, because the prompt text comes from the stored rate-me data. Both alerts set
 * the game's pause reason before the dialog opens.
 */
using System;
using UnityEngine;

public class EtceteraManagerWrapper : MonoBehaviour
{
    private RatemeData _rateMeData;

    #region Instance Methods

    private static EtceteraManagerWrapper _instance;

    /// <summary>
    /// Gets and instance object.
    /// </summary>
    /// <value>The _ instance.</value>
    public static EtceteraManagerWrapper Instance
    {
        get
        {
            // Unity's bool conversion is false for a destroyed component as well as for null, so a
            // stale reference triggers a new scene search.
            if ((_instance == null) || !_instance)
            {
                _instance = FindObjectOfType(typeof(EtceteraManagerWrapper)) as EtceteraManagerWrapper;
            }
            return _instance;
        }
    }

    private void Awake()
    {
        if ((_instance == null) || !_instance)
        {
            _instance = FindObjectOfType(typeof(EtceteraManagerWrapper)) as EtceteraManagerWrapper;
        }
    }

    #endregion

    #region Unity Events

    private void Start()
    {
    }

    #endregion

    #region Public Methods

    public void Init(RatemeData ratemeData)
    {
        _rateMeData = ratemeData;
    }

    /// <summary>
    /// Shows the review request.
    /// </summary>
    public void ShowReviewRequest()
    {
        string title = LocaleManager.GetString(_rateMeData.ReviewPopUpTitle);
        var message = LocaleManager.GetString(_rateMeData._reviewPopUpDescription);
        
        // When the build type is "google", the Android description key replaces the configured
        // one.
        if(AJavaTools.Properties.GetBuildType() == "google")
            message = LocaleManager.GetString("reviewPopUpDescriptionAndroid");

        // In localized text, a '|' marks a line break.
        title = title.Replace("|", "\n");
        message = message.Replace("|", "\n");

        GameManager.Instance.PauseInvoker = GameManager.PauseReason.AppRate;

        GameManager.Instance.RegisterReviewAppStarted();
        // The callback target is the GameManager object's name, and the two buttons are Yes and
        // Later.
        AJavaTools.UI.ShowAlert(GameManager.Instance.name, "OnRateMeAlert", title, message,
            LocaleManager.GetString("Yes"), LocaleManager.GetString("Later"), string.Empty);
    }

    /// <summary>
	/// Shows the alert with a specific title, message and button title.
	/// </summary>
    /// <param name="title">Title.</param>
    /// <param name="message">Message.</param>
    /// <param name="buttonTitle">Button title.</param>
	public void ShowAlertWithTitleMessageAndButton(string title, string message, string buttonTitle)
	{
		GameManager.Instance.PauseInvoker = GameManager.PauseReason.Alert;      
        AJavaTools.UI.ShowAlert(gameObject.name, "NothingToCall", title, message, buttonTitle, string.Empty, string.Empty);
    }
    #endregion
}
