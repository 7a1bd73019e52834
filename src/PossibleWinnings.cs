/*
 * Lists slot payouts in a grid, with one title row per winnings group followed by one row per
 * gain. SetWinnings should run before Open, because Open reads the VIP flag it stores to decide
 * whether the title carries the ":amplus:" marker.
 */
using UnityEngine;
using I2.Loc;
using APIJSON.COCKPITASOUS;
using Helper;

public class PossibleWinnings : MicroPopup
{
	[SerializeField]
	private GameObject _winningsTitlePrefab;

	[SerializeField]
	private GameObject _winningsGainPrefab;

	[SerializeField]
	private GridWithScrollView _grid;

	[SerializeField]
	private UILabel _popupTitle;

	private bool _isVip = false;

	public override void Open(string overrideTitleTranslationKey = "")
	{
		base.Open(overrideTitleTranslationKey);

		// Appends the marker for VIP once; otherwise, a title still holding it is reset to the
		// plain localized text.
		if (_isVip && !_popupTitle.text.Contains("amplus"))
		{
			_popupTitle.text += " :amplus:";
		}
		else if (_popupTitle.text.Contains("amplus"))
		{
			_popupTitle.text = LocalizationManager.GetTermTranslation("Popup/SlotCockpitPopup/PossibleWinnings/Title");
		}
	}

	public void SetWinnings (Winnings[] winnings, bool isVip)
	{
		_isVip = isVip;

		for (int i = 0; i < winnings.Length; ++i)
		{
			// Grid entries are created from the prefab, and the Key of the returned value is the
			// element that gets initialized.
			_grid.AddGameObject<PossibleWinningsElement>(_winningsTitlePrefab).Key.InitTitle(winnings[i].label);

			for (int j = 0; j < winnings[i].gains.Length; ++j)
			{
				_grid.AddGameObject<PossibleWinningsElement>(_winningsGainPrefab).Key.Init(winnings[i].gains[j], false, isVip);
			}
		}
	}
}
