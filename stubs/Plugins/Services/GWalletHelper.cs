// Stand-in for the wallet plug-in's helper GWalletHelper: soft-currency reports and the subscription plans.
// The device has no wallet (GWallet.IsDeviceSupported() is false), so no plan is available;
// soft-currency reports are recorded in ServiceLog.
public static class GWalletHelper
{
	public static void AddSoftCurrency(int amount, string type, string description)
	{
		ServiceLog.Record("GWallet", "AddSoftCurrency", amount, type, description);
	}

	public static void SubtractSoftCurrency(int amount, string type, string description)
	{
		ServiceLog.Record("GWallet", "SubtractSoftCurrency", amount, type, description);
	}

	public static bool IsPlanAvailable(string subscriptionId)
	{
		return GWallet.IsDeviceSupported();
	}

	public static int PlanOrder(string a, string b)
	{
		return string.CompareOrdinal(a, b);
	}
}
