/// <summary>
/// Adds no members, so all behavior comes from HomePopupFactory specialized for ConfirmationPopup.
/// </summary>
public class RatingDontLikeAppPopupFactory : HomePopupFactory<ConfirmationPopup>
{
}
