// Stand-in for the PlayHaven SDK's PlayHavenManager (the ad/VGP content manager singleton). No content is
// ever fetched, so no purchase is presented; the purchase reports the game sends are recorded in ServiceLog.
using System;
using UnityEngine;

namespace PlayHaven
{
	public class PlayHavenManager : MonoBehaviour
	{
		private static PlayHavenManager _instance;

		public event Action<int, Purchase> OnPurchasePresented;

		public static PlayHavenManager instance
		{
			get
			{
				if (_instance == null)
				{
					_instance = FindObjectOfType(typeof(PlayHavenManager)) as PlayHavenManager;
					if (_instance == null)
					{
						GameObject managerObject = new GameObject("PlayHavenManager");
						DontDestroyOnLoad(managerObject);
						_instance = managerObject.AddComponent<PlayHavenManager>();
					}
				}
				return _instance;
			}
		}

		public void ProductPurchaseResolutionRequest(PurchaseResolution resolution)
		{
			ServiceLog.Record("PlayHaven", "ProductPurchaseResolutionRequest", resolution);
		}

		public void ProductPurchaseTrackingRequest(Purchase purchase, PurchaseResolution resolution)
		{
			ServiceLog.Record("PlayHaven", "ProductPurchaseTrackingRequest", purchase.productIdentifier, purchase.quantity, purchase.receipt, resolution);
		}
	}
}
