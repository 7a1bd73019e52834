/// <summary>
/// Finance popup type that keeps TransitionPopup behavior and adds no members.
/// </summary>
public class FinancesTransitionPopup : TransitionPopup
{
}
