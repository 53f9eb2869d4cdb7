// Stand-in for Unity Analytics' transaction report (a plain stand-in): the transaction is printed.
namespace UnityEngine.Analytics
{
    public static class Analytics
    {
        public static void Transaction(string productId, decimal amount, string currency, string receiptPurchaseData, string signature)
        {
            Debug.Log("[Analytics] transaction " + productId + " " + amount + " " + currency + " " + receiptPurchaseData);
        }
    }
}
