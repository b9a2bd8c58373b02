// Stand-in support for the phone services (analytics, ads, tracking, billing, wallet, Game Center, notifications):
// one call that the game made to such a service, as kept by ServiceLog.
public class ServiceCall
{
	// The service asked, e.g. "Flurry", "PlayHaven", "GameCenter", "LocalNotifications"
	public string Service;

	// The call's name, e.g. "LogEvent", "Show", "ReportAchievement"
	public string Call;

	// The call's parameters as text (arrays are flattened into them, in order)
	public string[] Parameters;

	// Game time (Time.time) when the call was made
	public float Time;

	public override string ToString()
	{
		return Service + "." + Call + "(" + string.Join(", ", Parameters) + ")";
	}
}
