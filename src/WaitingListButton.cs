/// <summary>
/// A home page button that opens the waiting list overlay through PopupOpener.
/// </summary>
public class WaitingListButton : HomePageButton
{
    protected override void ButtonAction()
    {
        PopupOpener.OpenOverlayWaitingList();
    }
}
