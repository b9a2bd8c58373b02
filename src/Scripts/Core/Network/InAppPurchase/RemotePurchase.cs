/*
 * Bridges the game to a native in-app billing plugin and exposes purchase requests and result
 * events to the game. Awake registers this object's name with the plugin; the private on...
 * methods each take one string and are not called from this class, so they are reached from
 * outside by name. A purchase request goes to the plugin, and its replies come back through
 * onRequestPurchaseResponse and onPurchaseStateChange. The latter logs analytics, then
 * ProductPurchasedEventHandler raises the game-facing events, and only states it reports as
 * handled are confirmed back to the plugin. The single instance is found lazily and dropped on
 * destroy or app restart.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using PiecemealMobile;
using UnityEngine;

public class RemotePurchase : MonoBehaviour 
#region public fields	
	{

	/// <summary>
	/// Receives the product id and a quantity, which this class always passes as 1.
	/// </summary>
	public Action<string, int> EventPurchaseSucessfull;
	public Action<string> EventPurchaseFail;
	public Action<bool> EventCanMakePaiments;
	
	// Retrieves in game purchase info
	public Action<List<ProductData>> EventProductDataReceived;
	public Action<string> EventProductDataFail;
	#endregion
	
	#region technical assets
	private float _elapsedBuyTime;
	private float _startTime;
	
	private string _productIdentifier;
	
	private bool _isPurchaseTransactionning;

	
	// Public key of the application at the billing service
	private string _androidKey = "YOUR_ANDROID_BILLING_PUBLIC_KEY";
	#endregion
	
	#region public properties
	
	//Timeout in seconds to determine if we cant talk to the billing service
	public float _timeOutSeconds = 8f;
	
	//Amount of time to wait after a buy request before we timeout
	public float _buyTimeOutSeconds = 60f;
	#endregion
	
	private List<string> processedIDs = new List<string>();
	
	public class ProductData
	{
		public string Identifier { get; set; }
		public string Title { get; set; }
		public string Description { get; set; }
		public string Price { get; set; }
		public string CurrencySymbol { get; set; }
	}
	
	
	private static RemotePurchase _instance = null;
	public static RemotePurchase Instance {
		get {
			// The second test catches a destroyed Unity object that is not yet null in C#, so a
			// fresh scene search is run.
			if (_instance == null || !_instance){
				_instance = (RemotePurchase) FindObjectOfType(typeof (RemotePurchase));
			}
			
			return _instance;
		}
	}
	
	void OnDestroy() {
		_instance = null;
	}
	
	public void Awake() {
		if (AppManager.Instance != null) {
			AppManager.Instance.AppWillRestart += AppWillRestart;
		}
		
		AInAppPurchase.Init(gameObject.name);
		AInAppPurchase.RequestPendingPurchases();
	}
	
	public void Init(string[] productIdList)
	{
	}
	
	
	public void AppWillRestart()
	{
		AppManager.Instance.AppWillRestart -= AppWillRestart;
		Dispose();
	}
	
	public void Dispose()
	{
		_instance = null;
	}
	
	public void EndTransactions()
	{
		Debug.Log("EndTransactions");
	}
	
	public void CanMakePaiments()
	{
		if(EventCanMakePaiments != null)
			EventCanMakePaiments(AInAppPurchase.BillingSupported);
	}
	
	public void PurchaseProduct(string productIdentifier, int quantity)
	{
		// Check if we can communicate with the store before making the request
		if (!AInAppPurchase.BillingSupported)
		{
			if(EventPurchaseFail != null)
				EventPurchaseFail("billing.nosupport");
			return;
		}
		
		// Ids ending in monthly are requested as subscriptions; onPurchaseStateChange treats a
		// developer payload of subscription specially.
		AInAppPurchase.RequestPurchase(productIdentifier, productIdentifier.EndsWith("monthly") ? "subscription" : string.Empty);
	}
	
	
	// Load the product data 
	public IEnumerator LoadProductData()
	{
		yield return null;
	}
	
	/// <summary>
	/// Returns true when the state was dealt with, which lets the caller confirm it. Without a
	/// success listener, a purchase goes to GameManager.HandleAsyncIAP instead. Canceled and
	/// failure states count as handled only when EventPurchaseFail has a listener; a refund is
	/// always treated as handled.
	/// </summary>
	private bool ProductPurchasedEventHandler(string state, string productIdentifier, string devload)
	{
		if (state.Equals("PURCHASED") || state.Equals("SUCCESSFUL"))
		{
			if(EventPurchaseSucessfull != null)
				EventPurchaseSucessfull(productIdentifier, 1);
			else
				GameManager.Instance.HandleAsyncIAP(productIdentifier);
			return true;
		}
		else if (state.Equals("REFUNDED"))
		{
			Debug.Log("TODO HANDLE REFUNDED: " + productIdentifier + ": " + devload);
			return true;
		}
		else if (state.Equals("CANCELED") && EventPurchaseFail != null)
		{
			EventPurchaseFail("purchase.cancelled");
			return true;
		}
		
		if ((state.Equals("INVALID_SKU") || state.Equals("FAILED") || state.Equals("ALREADY_ENTITLED")) && EventPurchaseFail != null)
		{
			EventPurchaseFail("purchase.fail");
			return true;
		}
		
		return false;
	}
	
	public void RequestProductData(string productIdentifier)
	{
		_productIdentifier = productIdentifier;
		Debug.Log("RequestProductData " + _productIdentifier);
		
		_startTime = Time.time;
		
		StartCoroutine(LoadProductData());
	}
	
	public void RestoreTransactions()
	{
		AInAppPurchase.RestoreTransactions();
	}
	
	private ProductData ConvertProductData(CInAppPurchaseProduct product)
	{
		var data = new ProductData() {
			Identifier = product.GetProductIdentifier(),
			CurrencySymbol = product.GetCurrencySymbol(),
			Description = product.GetDescription(),
			Price = product.GetPrice().ToString(),
			Title = product.GetTitle()
		};
		return data;
	}
	
	private void onBillingSupported(string supported)
	{
		// Boolean.Parse accepts only true or false text, ignoring case, and throws on anything
		// else.
		AInAppPurchase.BillingSupported = Boolean.Parse(supported);
		
		Debug.Log("Unity: onBillingSupported: " + supported);
	}
	
	private void onSubscriptionSupported(string supported)
	{
		AInAppPurchase.SubscriptionSupported = Boolean.Parse(supported);
		
		Debug.Log("Unity: onSubscriptionSupported: " + supported);
	}
	
	private void onGetUserIdResponse(string userID)
	{
		AInAppPurchase.UserID = userID;
		
		Debug.Log("Unity: onGetUserIdResponse: " + userID);
	}
	
	private void onPurchaseStateChange(string response)
	{
		// Serializes callbacks on the processedIDs list so one state change is processed at a
		// time.
		lock (processedIDs) {
			Debug.Log("Unity: onPurchaseStateChange: " + response);
			
			// The response is pipe-separated as signed data, state, product id, developer payload
			// and signature; fewer than five fields makes the indexing throw.
			string[] tokens = response.Split('|');
			string signedData = tokens[0];
			string state = tokens[1];
			string productIdentifier = tokens[2];
			string developerLoad = tokens[3];
			string signature = tokens[4];
			
			if (state.Equals("PURCHASED") || state.Equals("SUCCESSFUL"))
			{
				AStats.MobileAppTracking.TrackAction("iap_purchased");
				AStats.Flurry.LogEvent("IAP_PURCHASED", "product", productIdentifier, "device", AJavaTools.DeviceInfo.IsTablet() ? "tablet" : "phone");
				
				// When no request is outstanding, the purchase is also logged as recovered.
				if (!AInAppPurchase.RequestedIAP) {
					AStats.Flurry.LogEvent("IAP_RECOVERED", "product", productIdentifier, "device", AJavaTools.DeviceInfo.IsTablet() ? "tablet" : "phone");
				}
				
				// Report the purchase
				AAds.PlayHaven.ReportResolution("buy");
				
				// Subscriptions are registered with the wallet using the signature and the user id
				// from onGetUserIdResponse; product ids containing gold also report an ad action.
				if (developerLoad.ToLower().Equals("subscription")) {
					GWallet.Subscribe(signature, AInAppPurchase.UserID);
					AStats.Flurry.LogEvent("SUBSCRIPTION_PURCHASED", productIdentifier);
					if (productIdentifier.ToLower().Contains("gold")) {
						AAds.Tapjoy.ActionComplete(AJavaTools.Properties.GetTapjoyPPASubscription());
					}
				}
			}
			else if (state.Equals("CANCELED"))
			{
				// Report the purchase
				AAds.PlayHaven.ReportResolution("error");
				
				Debug.Log("TODO HANDLE CANCELED BY GOOGLE: " + productIdentifier + ": " + developerLoad);
			} else if (state.Equals("REFUNDED"))
			{
				// REFUNDED. Nothing to do.
			} else if (state.Equals("FAILED"))
			{
				// Report the purchase
				AAds.PlayHaven.ReportResolution("error");
			}
			
			// Set that the purchase request is over
			AInAppPurchase.RequestedIAP = false;
			
			Debug.Log("HANDLE PURCHASED: " + productIdentifier + ": " + developerLoad);

			// States the handler does not handle are not confirmed.
			if(ProductPurchasedEventHandler(state, productIdentifier, developerLoad))
    			AInAppPurchase.ConfirmPurchase(signedData);
		}
	}
	
	private void onRequestPurchaseResponse(string response)
	{
		Debug.Log("onRequestPurchaseResponse: " + response);
		
		// Only cancellation and other non-OK results notify the game here; success is reported
		// later through the state change.
		if (response.Equals("RESULT_OK")) {
			// The user has successfully reserved the item. Wait for the PURCHASE_STATE_CHANGE broadcast. Don't unlock any feature here.
		}
		else if (response.Equals("RESULT_USER_CANCELED")) {
			AAds.PlayHaven.ReportResolution("cancel");
			
			Debug.Log("HANDLE REQUEST CANCELED BY USER");
			
			if(EventPurchaseFail != null)
				EventPurchaseFail("purchase.cancelled");
			
		}
		else {
			AAds.PlayHaven.ReportResolution("error");
			
			Debug.Log("HANDLE REQUEST ERRORED OUT");
			
			if(EventPurchaseFail != null)
				EventPurchaseFail("purchase.fail");
		}
	}
	
	private void onRestoreTransactionsResponse(string response)
	{
		Debug.Log("onRestoreTransactionsResponse: " + response);
		
		if (response.Equals("RESULT_OK") || response.Equals("SUCCESSFUL")) {
			Debug.Log("TODO HANDLE RESTORE TRANSACTIONS SUCCESSFUL");
		}
		else {
			Debug.Log("TODO HANDLE RESTORE TRANSACTIONS FAILED");
		}
	}
}
