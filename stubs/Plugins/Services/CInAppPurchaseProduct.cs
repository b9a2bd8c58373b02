// Stand-in for PiecemealMobile's CInAppPurchaseProduct: a store product's details as the store returns them.
// No store is reached here, so none is ever made; the game only reads its getters.
namespace PiecemealMobile
{
	public class CInAppPurchaseProduct
	{
		private string _productIdentifier;

		private string _title;

		private string _description;

		private float _price;

		private string _currencySymbol;

		public string GetProductIdentifier()
		{
			return _productIdentifier;
		}

		public string GetTitle()
		{
			return _title;
		}

		public string GetDescription()
		{
			return _description;
		}

		public float GetPrice()
		{
			return _price;
		}

		public string GetCurrencySymbol()
		{
			return _currencySymbol;
		}
	}
}
