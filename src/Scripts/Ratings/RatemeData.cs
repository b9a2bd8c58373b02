using UnityEngine;

/// <summary>
/// Data that drives the rate score mechanic.
/// This is configured per project via scriptable object in the Resources.
/// </summary>
public class RatemeData : ScriptableObject
{
	public EnemyData _enemyToTrigger;
	public int _reTriggerBattleNumber;
	public int _timeOnRaterToConsiderRated;
	
	/// <summary>
	/// Do not set this in the editor it will be reset via code.
	/// </summary>
	private int _retriggerBattles = 0;
	[TextId]
	public string _reviewPopUpTitle;
	[TextId]
	public string _reviewPopUpDescription;
	/// <summary>
	/// Unity serializes the asset's value over this initializer, so this default applies only to
	/// fresh assets.
	/// </summary>
	public string _iOSURL = "http://reviews.example/iphone/iphone.jsp?t=gladiator2&src=gladiator2&p=iphone&page=review";
	public string _androidURL = string.Empty;
	
	public EnemyData EnemyToTrigger
	{
		get { return _enemyToTrigger; }
	}
	
	public int ReTriggerBattleNumber
	{
		get { return _reTriggerBattleNumber; }
	}
	
	public int TimeOnRaterToConsiderRated
	{
		get { return _timeOnRaterToConsiderRated; }
	}
	
	/// <summary>
	/// The backing field is private and not serialized, so it is never stored in the asset. It is
	/// set from code only.
	/// </summary>
	public int RetriggerBattles
	{
		get { return _retriggerBattles; }
		set { _retriggerBattles = value; }
	}
	
	public string ReviewPopUpTitle
	{
		get { return _reviewPopUpTitle; }
	}
	
	public string ReviewPopUpDescription
	{
		get { return _reviewPopUpDescription; }
	}
	
	public string IOSURL
	{
		get { return _iOSURL; }
	}
	
	public string AndroidURL
	{
		get { return _androidURL; }
	}
}
