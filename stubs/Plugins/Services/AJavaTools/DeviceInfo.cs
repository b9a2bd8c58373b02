// Stand-in for AJavaTools.DeviceInfo, the Android device-information bridge. The stand-in device is a phone.
namespace AJavaTools
{
	public static class DeviceInfo
	{
		public static bool IsTablet()
		{
			return false;
		}
	}
}
