/// <summary>
/// Switch button that raises OnDisplayChanged with the state held before the press flips it. During
/// a guided tour, a press also requests a route; once that finishes, the handler unsubscribes and
/// requests the agenda's ended objectives. ForceState sets the state without raising the event.
/// </summary>
public class FooterSwitchDisplayButton : FooterSwitchButton
{
	public delegate void OnDisplayChangedHandler(bool state);
	public static event OnDisplayChangedHandler OnDisplayChanged;

	private void DisplayChanged(bool state)
	{
		OnDisplayChanged?.Invoke(state);
    }

    protected override void ButtonPressed()
    {
        if (GuidedTourManager.Instance.InProgress)
        {
            AM.API.Agenda.OnRequestRouteFinished += OnRequestRouteFinished;
            AM.API.Agenda.RequestRoute("tuto_3.0_followTheGuide2_hubDetail");
        }
        DisplayChanged(state);
		base.ButtonPressed();
    }

    private void OnRequestRouteFinished()
    {
        AM.API.Agenda.OnRequestRouteFinished -= OnRequestRouteFinished;
        AM.API.Agenda.RequestAgendaEndedObjectives();
    }

	public void ForceState(bool forcedState)
	{
		UpdateState(forcedState);
	}
}
