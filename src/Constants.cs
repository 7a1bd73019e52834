// Device settings of the start: the tablet models forced into the tablets' resolution.
public static class Constants
{
	public static string[] ForcedTablet { get { return API_AM_Info.ForcedTablet; } }
}
