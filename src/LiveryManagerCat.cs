/*
 * Livery category panel: three buttons open the player's liveries, the livery market and the sales
 * history popups, and a fourth hands off to the external painter app through deep linking.
 * SetParams also sets the shared menu header, and each position change re-anchors all four
 * buttons.
 */
using Header;
using I2.Loc;
using UnityEngine;

public class LiveryManagerCat : TransitionAMPopupCat
{
	[SerializeField] private UIButton MyLiveriesButton;
	[SerializeField] private UIButton LiveryMarketButton;
	[SerializeField] private UIButton SalesHistoryButton;
	[SerializeField] private UIButton AirlinesPainterButton;

	public override void SetParams()
	{
		base.SetParams();

		// A handler is added only to a button that has none yet, so reopening the panel does not
		// double it.
		if (MyLiveriesButton.onClick.Count == 0)
			EventDelegate.Add(MyLiveriesButton.onClick, () => PopupOpener.OpenMyLiveries(false, false));

		if (LiveryMarketButton.onClick.Count == 0)
			EventDelegate.Add(LiveryMarketButton.onClick, () =>	PopupOpener.OpenLiveryMarket(false, false));

		if (SalesHistoryButton.onClick.Count == 0)
			EventDelegate.Add(SalesHistoryButton.onClick, () => PopupOpener.OpenLiverySalesHistory(false, false));

		if (AirlinesPainterButton.onClick.Count == 0)
			EventDelegate.Add(AirlinesPainterButton.onClick, () => ExternalAppDeepLinkingManager.Instance.OpenPainter());

		HeaderMenuInfo.Header = MenuHeaderHandler.Instance;
		HeaderMenuInfo.ApplyHeader();
	}

	protected override void OnPositionChanged(AMPopup.Position position)
	{
		base.OnPositionChanged(position);

		UpdateButtonAnchor(MyLiveriesButton);
		UpdateButtonAnchor(LiveryMarketButton);
		UpdateButtonAnchor(SalesHistoryButton);
		UpdateButtonAnchor(AirlinesPainterButton);
	}
}
