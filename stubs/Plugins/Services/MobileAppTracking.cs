// Stand-in for the MobileAppTracking (HasOffers) plug-in Zenmetor.MobileAppTracking.MobileAppTracking:
// action tracking. Nothing leaves the machine: each call is recorded in ServiceLog and printed.
namespace Zenmetor.MobileAppTracking
{
	public static class MobileAppTracking
	{
		public static void TrackAction(string action)
		{
			ServiceLog.Record("MobileAppTracking", "TrackAction", action);
		}
	}
}
