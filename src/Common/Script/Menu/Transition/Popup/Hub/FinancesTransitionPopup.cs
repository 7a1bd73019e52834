public class FinancesTransitionPopup : TransitionPopup
{
}
