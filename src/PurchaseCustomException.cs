using System;

// A failed in-app purchase, reported to the crash reports.
public class PurchaseCustomException : Exception
{
	public PurchaseCustomException(string message, Exception innerException) : base(message, innerException)
	{
	}
}
