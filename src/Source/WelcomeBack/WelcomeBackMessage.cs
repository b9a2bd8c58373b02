/*
 * A record for a timed message with start and end dates, text, image and web addresses, and store
 * category, item and store ids. All of these are set once in the constructor and exposed only
 * through getters.
 */
using UnityEngine;

public class WelcomeBackMessage
{
	private System.DateTime _startDate;
	private System.DateTime _endDate;
	private string _text;
	private string _imageUrl;
	private string _webUrl;
	private string _storeCategory;
	private string _itemID;
	private string _storeID;
	private float _interval;
	
	/// <summary>
	/// Arguments are stored as given, with no check for nulls or that endDate follows startDate.
	/// </summary>
	public WelcomeBackMessage(System.DateTime startDate, System.DateTime endDate, string text, string imageUrl, 
							  string webUrl, string storeCategory, string itemID, string storeID)
	{
		_startDate = startDate;
		_endDate = endDate;
		_text = text;
		_imageUrl = imageUrl;
		_webUrl = webUrl;
		_storeCategory = storeCategory;
		_itemID = itemID;
		_storeID = storeID;
	}
	
	#region Properties
	public System.DateTime StartDate 
	{
		get { return _startDate; }
	}
	
	public System.DateTime EndDate 
	{
		get { return _endDate; }
	}
	
	public string Text
	{
		get { return _text; }
	}
	
	public string ImageUrl
	{
		get { return _imageUrl; }
	}
	
	public string WebUrl
	{
		get { return _webUrl; }
	}
	
	public string StoreCategory
	{
		get { return _storeCategory; }
	}
	
	public string ItemID
	{
		get { return _itemID; }
	}
	
	public string StoreID
	{
		get { return _storeID; }
	}
	#endregion
}
