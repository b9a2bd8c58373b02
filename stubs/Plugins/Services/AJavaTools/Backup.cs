// Stand-in for AJavaTools.Backup, the Android Backup Service bridge: the game tells it that its saved data
// changed. There is no backup service here; the call is recorded in ServiceLog.
namespace AJavaTools
{
	public static class Backup
	{
		public static void DataChanged()
		{
			ServiceLog.Record("Backup", "DataChanged");
		}
	}
}
