// The states of a hub that the server sends in Hub.status, written from NetworkHubListEntry (subsidiary offered on
// open hubs only).
public static class HubStatus
{
	public const int OPEN = 1;
}
