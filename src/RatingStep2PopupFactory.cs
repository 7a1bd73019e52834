/// <summary>
/// Empty subclass that inherits everything from HomePopupFactory specialized for ConfirmationPopup.
/// </summary>
public class RatingStep2PopupFactory : HomePopupFactory<ConfirmationPopup>
{
}
