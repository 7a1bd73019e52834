// The states of a hub that the server sends in Hub.status, written from NetworkHubListEntry (subsidiary offered on
// open hubs only; a frozen hub is a subsidiary, its row opens the subsidiary's details).
public static class HubStatus
{
	public const int OPEN = 1;
	public const int FROZEN = 2;
}
