// Stand-in for the PlayHaven SDK's Purchase: a virtual-goods purchase reported back to PlayHaven.
namespace PlayHaven
{
	public class Purchase
	{
		public string productIdentifier;

		public int quantity;

		public string receipt;
	}
}
