// Stand-in for Unity IAP's generated receipt-validation keys (GooglePlayTangle, AppleTangle): empty, so no receipt validates.
namespace UnityEngine.Purchasing.Security
{
	public static class GooglePlayTangle
	{
		public static byte[] Data() { return new byte[0]; }
	}

	public static class AppleTangle
	{
		public static byte[] Data() { return new byte[0]; }
	}
}
