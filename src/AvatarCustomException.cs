using System;

// A profile picture name that could not be read, reported to the crash reports.
public class AvatarCustomException : Exception
{
	public AvatarCustomException(string message, Exception innerException) : base(message, innerException)
	{
	}
}
