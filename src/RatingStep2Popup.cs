/// <summary>
/// Declares no members, so it behaves exactly like its ConfirmationPopup base.
/// </summary>
public class RatingStep2Popup : ConfirmationPopup
{
}
