// Stand-in for the Android billing bridge AInAppPurchase (Google Play in-app billing).
// It answers through the callbacks a phone sends by UnitySendMessage to the GameObject named in Init
// (onBillingSupported, onSubscriptionSupported, onRequestPurchaseResponse, onPurchaseStateChange, onRestoreTransactionsResponse),
// delivered in a later frame. Nothing can be paid here: every purchase request is answered
// "RESULT_USER_CANCELED", so the game's own not-paid path runs, unless a test has called PayNextPurchase.
// Every call is recorded in ServiceLog.
public static class AInAppPurchase
{
	private static string _gameObjectName;

	// set only by a test's own call: the next purchase request is paid
	private static bool _payNext;

	public static bool BillingSupported { get; set; }

	public static bool SubscriptionSupported { get; set; }

	public static string UserID { get; set; }

	// A purchase request is outstanding (set by RequestPurchase; the game clears it on a state change)
	public static bool RequestedIAP { get; set; }

	public static void Init(string gameObjectName)
	{
		_gameObjectName = gameObjectName;
		_payNext = false;
		ServiceLog.Record("Billing", "Init", gameObjectName);
		// The store app answers that it can bill; subscriptions are the wallet's plans, and this device has no wallet
		PhoneMessageQueue.Send(_gameObjectName, "onBillingSupported", "true");
		PhoneMessageQueue.Send(_gameObjectName, "onSubscriptionSupported", "false");
	}

	public static void RequestPendingPurchases()
	{
		// Nothing was ever paid, so no purchase is pending and the store sends no state change
		ServiceLog.Record("Billing", "RequestPendingPurchases");
	}

	public static void RequestPurchase(string productId, string developerPayload)
	{
		RequestedIAP = true;
		ServiceLog.Record("Billing", "RequestPurchase", productId, developerPayload);
		if (_payNext)
		{
			// The store dialog ends paid: the request is accepted, then the purchase state changes to PURCHASED
			_payNext = false;
			ServiceLog.Record("Billing", "onRequestPurchaseResponse", productId, "RESULT_OK");
			PhoneMessageQueue.Send(_gameObjectName, "onRequestPurchaseResponse", "RESULT_OK");
			PhoneMessageQueue.Send(_gameObjectName, "onPurchaseStateChange", "order-" + productId + "|PURCHASED|" + productId + "|" + developerPayload + "|");
			return;
		}
		// The purchase is not paid: the store dialog ends cancelled
		RequestedIAP = false;
		ServiceLog.Record("Billing", "onRequestPurchaseResponse", productId, "RESULT_USER_CANCELED");
		PhoneMessageQueue.Send(_gameObjectName, "onRequestPurchaseResponse", "RESULT_USER_CANCELED");
	}

	// Only a test calls this: the next purchase request ends paid, through the same callbacks a phone sends
	public static void PayNextPurchase()
	{
		_payNext = true;
	}

	public static void ConfirmPurchase(string signedData)
	{
		ServiceLog.Record("Billing", "ConfirmPurchase", signedData);
	}

	public static void RestoreTransactions()
	{
		// The store has no paid purchase to restore: the restore ends OK without any purchase state change
		ServiceLog.Record("Billing", "RestoreTransactions");
		PhoneMessageQueue.Send(_gameObjectName, "onRestoreTransactionsResponse", "RESULT_OK");
	}
}
