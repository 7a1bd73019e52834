/*
 * Fills one wheel segment's label with its winning amount, formatted with separators and given a
 * :tc: suffix.
 */
using UnityEngine;

public class RoueTC_Cadran : MonoBehaviour
{
	public UISprite sprite;
	public UILabel label;
	int indice;
	int winning;

	public void Set(int indice, int winning, bool platinium)
	{
		this.indice = indice;
		this.winning = winning;
		label.text = AMTools.FormatNumberWithSeparator(winning) + " :tc:";
		// On platinium wheels only odd indices (1, 3, 5...) swap "normal" for "platinium" in the
		// sprite name, so segment styles alternate.
		if (platinium && indice % 2 != 0)
		{
			sprite.spriteName = sprite.spriteName.Replace("normal", "platinium");
		}
	}
}
