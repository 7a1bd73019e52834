/// <summary>
/// Declares nothing itself and relies entirely on HomePopupFactory&lt;ConfirmationPopup&gt; for its
/// behavior.
/// </summary>
public class RatingStep1PopupFactory : HomePopupFactory<ConfirmationPopup>
{
}
