/// <summary>
/// Refreshes the inherited profile view on each AirlineInfo player airline update, and unsubscribes
/// on destroy.
/// </summary>
public class MyProfile : UserProfile
{
    void Awake()
    {
        AirlineInfo.OnPlayerAirlineUpdated += AirlineOnAirlineInfoRequestFinished;
    }

    private void OnDestroy()
    {
        AirlineInfo.OnPlayerAirlineUpdated -= AirlineOnAirlineInfoRequestFinished;
    }
}
