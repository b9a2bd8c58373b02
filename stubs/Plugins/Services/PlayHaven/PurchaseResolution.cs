// Stand-in for the PlayHaven SDK's PurchaseResolution: how a presented purchase ended.
namespace PlayHaven
{
	public enum PurchaseResolution
	{
		Buy,
		Cancel,
		Error
	}
}
