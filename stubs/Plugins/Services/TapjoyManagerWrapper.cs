// Stand-in for the game's Tapjoy wrapper TapjoyManagerWrapper (the offer wall). No offer wall is reached:
// the request is recorded in ServiceLog (service "Tapjoy") and printed.
using UnityEngine;

public class TapjoyManagerWrapper : MonoBehaviour
{
	private static TapjoyManagerWrapper _instance;

	public static TapjoyManagerWrapper Instance
	{
		get
		{
			if (_instance == null)
			{
				_instance = FindObjectOfType(typeof(TapjoyManagerWrapper)) as TapjoyManagerWrapper;
				if (_instance == null)
				{
					GameObject wrapperObject = new GameObject("TapjoyManagerWrapper");
					DontDestroyOnLoad(wrapperObject);
					_instance = wrapperObject.AddComponent<TapjoyManagerWrapper>();
				}
			}
			return _instance;
		}
	}

	public void ShowOffers()
	{
		ServiceLog.Record("Tapjoy", "ShowOffers");
	}
}
