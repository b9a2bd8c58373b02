/*
 * In Awake, formats the localized about text into the attached SpriteText using the version name,
 * build id, loaded asset bundles id and a debug line. Without a text id or an AppManager instance,
 * it uses fixed placeholder values instead.
 */
using UnityEngine;

[RequireComponent(typeof(SpriteText))]
public class AboutTextChanger : MonoBehaviour 
{
	public const string PLAYERPREFS_DEVICE_TOKEN = "DeviceToken";

	[TextId]
	public string _aboutTextId;

	private void Awake()
	{
		if ( !string.IsNullOrEmpty( _aboutTextId ) && AppManager.Instance != null )
		{
			string appVersion = AppManager.Instance.BuildInfo.AppVersion;
			string buildId = AppManager.Instance.BuildInfo.BuildId;
			string assetBundlesId = AppManager.Instance.LoadedAssetBundlesId;
			// The debug line is the saved device token (empty if none is stored), a newline, then
			// the build tag.
			string debugInfo = PlayerPrefs.GetString(PLAYERPREFS_DEVICE_TOKEN, string.Empty) + "\n" + AJavaTools.Properties.GetBuildTag();

			appVersion = AJavaTools.GameInfo.GetVersionName();

			GetComponent<SpriteText>().Text = string.Format( LocaleManager.GetString( _aboutTextId ), appVersion, buildId, assetBundlesId, debugInfo );
		}
		else
		{
		    GetComponent<SpriteText>().Text = string.Format( LocaleManager.GetString( _aboutTextId ), "1", "1", "1", "device token");	

		}
	}
}
