/// <summary>
/// Popup factory specialised for the livery purchase confirmation popup.
/// </summary>
public class BuyLiveryPopupFactory : HomePopupFactory<BuyLiveryConfirmation>
{
    
}
