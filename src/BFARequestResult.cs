// The status a "bfa" list answer carries when the server could not give the list (BaseMessage.status 0).
public static class BFARequestResult
{
    public const int ERROR_IN_CONNECTION = 0;
}
