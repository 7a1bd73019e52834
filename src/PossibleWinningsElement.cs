/*
 * Renders one payout row: either a plain title, or the lot symbols of a winning combination plus
 * its amount with a currency tag.
 */
using UnityEngine;
using System.Collections.Generic;
using I2.Loc;
using APIJSON.COCKPITASOUS;

public class PossibleWinningsElement : MonoBehaviour
{
	[SerializeField]
	private UISprite[] _possibleWinningsSprites;
	[SerializeField]
	private UILabel _possibleWinnings;

	[SerializeField]
	private List<string> _spriteNames = new List<string>();

	public void InitTitle(string title)
	{
		_possibleWinnings.text = title;
	}

	public void Init(Gains gains, bool addEquals, bool isVip)
	{
		for (int i = 0; i < _possibleWinningsSprites.Length; ++i)
		{
			// Lot values are 1-based: lot 3 uses _spriteNames[2]. The sprite count sets how many
			// lots are read, so gains.lots needs at least that many entries.
			AMTools.ApplySprite(_possibleWinningsSprites[i], _spriteNames[gains.lots[i] - 1]);
		}

		int amount = isVip ? gains.label.amountVip : gains.label.amount;

		// The type codes "d", "rd" and "tr" pick their currency tags, and VIP amounts are wrapped
		// in [ffd400]…[-] color markup. Any other code shows the tickets tag, with no VIP color.
		switch (gains.label.type)
		{
		case "d":
			_possibleWinnings.text = (addEquals ? "= " : "") + (isVip ? "[ffd400]" : "") + AMTools.AddCurrencyAndFormat(amount, ":dollars:") + (isVip ? "[-]" : "");
			break;
		case "rd":
			_possibleWinnings.text = (addEquals ? "= " : "") + (isVip ? "[ffd400]" : "") + AMTools.AddCurrencyAndFormat(amount, ":rdollars:") + (isVip ? "[-]" : "");
			break;
		case "tr":
			_possibleWinnings.text = (addEquals ? "= " : "") + (isVip ? "[ffd400]" : "") + AMTools.AddCurrencyAndFormat(amount, ":tc:") + (isVip ? "[-]" : "");
			break;
		default:
			_possibleWinnings.text = (addEquals ? "= " : "") + AMTools.AddCurrencyAndFormat(amount, ":tickets:");
			break;
		}
	}
}
