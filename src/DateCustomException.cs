using System;

// A saved date that could not be read, reported to the crash reports.
public class DateCustomException : Exception
{
	public DateCustomException(string message, Exception innerException) : base(message, innerException)
	{
	}
}
