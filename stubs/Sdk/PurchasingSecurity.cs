// Stand-in for Unity IAP's Apple receipt validation (UnityEngine.Purchasing.Security): there is no App Store receipt on this machine, so parsing always fails as a bad receipt does
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine.Purchasing.Security
{
	public class IAPSecurityException : Exception
	{
		public IAPSecurityException(string message) : base(message) { }
	}

	public class InvalidReceiptDataException : IAPSecurityException
	{
		public InvalidReceiptDataException(string message) : base(message) { }
	}

	public class AppleInAppPurchaseReceipt
	{
		public string productID;
		public string transactionID;
		public DateTime subscriptionExpirationDate;
		public DateTime cancellationDate;
	}

	public class AppleReceipt
	{
		public AppleInAppPurchaseReceipt[] inAppPurchaseReceipts = new AppleInAppPurchaseReceipt[0];
	}

	public class AppleReceiptParser
	{
		public AppleReceipt Parse(byte[] receiptData)
		{
			// Always throws here, even for a valid receipt, unlike Unity IAP's parser.
			throw new InvalidReceiptDataException("no Apple receipt here (" + (receiptData == null ? 0 : receiptData.Length) + " bytes are not a PKCS#7 receipt)");
		}
	}

	public static class ReceiptLocator
	{
		// No App Store receipt is ever written here: a path that does not exist.
		public static string GetReceiptPath()
		{
			return Path.Combine(Path.GetTempPath(), "no-app-store-receipt", "receipt");
		}
	}
}
