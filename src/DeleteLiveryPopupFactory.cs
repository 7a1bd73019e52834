/// <summary>
/// Popup factory typed for the delete-livery confirmation popup.
/// </summary>
public class DeleteLiveryPopupFactory : HomePopupFactory<DeleteLiveryConfirmationPopup>
{
}
