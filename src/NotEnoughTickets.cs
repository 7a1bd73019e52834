/*
 * Fills the shortfall popup with a localized description and the player's ticket count, formatted
 * with separators, then opens it under the no-tickets title.
 */
using UnityEngine;
using I2.Loc;

public class NotEnoughTickets : MicroPopup
{
	[SerializeField]
	private UILabel _ticketCount;

	public void OpenNotEnoughTickets (int ticketCount)
	{
		SetContent(LocalizationManager.GetTermTranslation("Popup/SlotCockpitPopup/NoTickets/Description"));
		_ticketCount.text = AMTools.FormatNumberWithSeparator(ticketCount);

		Open("Popup/SlotCockpitPopup/NoTickets/Title");
	}
}
