using System;

// An asset bundle failure, reported to the crash reports.
public class AssetBundleCustomException : Exception
{
	public AssetBundleCustomException(string message, Exception innerException) : base(message, innerException)
	{
	}
}
