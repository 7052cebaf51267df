// Stand-in for Unity Analytics (UnityEngine.Analytics), not the real service: each call is printed.
namespace UnityEngine.Analytics
{
	public static class Analytics
	{
		public static void Transaction(string productId, decimal amount, string currency, string receiptPurchaseData, string signature)
		{
			Runtime.Print("Unity Analytics: transaction " + productId + " " + amount + " " + currency);
		}

		public static void SetUserBirthYear(int birthYear)
		{
			Runtime.Print("Unity Analytics: birth year " + birthYear);
		}
	}
}
