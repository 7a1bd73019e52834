// The no-ads premium level kept in API_AM_Info._premiumStatus (0 until the server validates a paid "no ads" purchase).
public enum PremiumStatus : uint
{
	Full = 1
}
