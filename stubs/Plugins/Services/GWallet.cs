// Stand-in for the hard-currency wallet plug-in GWallet. This device is not supported by the wallet,
// so the game keeps hard currency itself: there is no balance and no subscription here.
// Every call that asks the wallet to change something is recorded in ServiceLog.
public static class GWallet
{
	public static bool IsDeviceSupported()
	{
		return false;
	}

	public static void GetBalance(ref int balance)
	{
		balance = 0;
	}

	public static void AddCurrency(uint amount, string description, string type, ref int balance)
	{
		ServiceLog.Record("GWallet", "AddCurrency", amount, description, type);
		balance = 0;
	}

	public static void SubtractCurrency(uint amount, string description, string type, ref int balance)
	{
		ServiceLog.Record("GWallet", "SubtractCurrency", amount, description, type);
		balance = 0;
	}

	public static bool IsSubscriber()
	{
		return false;
	}

	public static void Subscribe(string signature, string userId)
	{
		ServiceLog.Record("GWallet", "Subscribe", signature, userId);
	}
}
