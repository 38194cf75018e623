namespace TORDATRA.TelbetorStarterKit.Tracking
{
    /// <summary>
    /// Value type, so assigning or passing it copies every field.
    /// </summary>
    public struct TransactionData
    {
        public string productId;
        public string currencyCode;
        public int quantity;
        public string receipt;
        public string signature;
        public string transactionId;
        public float unitPrice;
    }
}
