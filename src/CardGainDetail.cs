using UnityEngine;

// The detail line of the cards list: shows the full label of the card the player taps (CardPreview.ShowDetail)
// and is emptied when the list opens or closes (AllCardHandler).
public class CardGainDetail : MonoBehaviour
{
	public UILabel detailLabel;

	private static CardGainDetail _instance;

	private void Awake()
	{
		_instance = this;
	}

	public static void UpdateLabels(string cardLabel)
	{
		if (_instance != null && _instance.detailLabel != null)
		{
			_instance.detailLabel.text = cardLabel;
		}
	}

	public static void ResetLabels()
	{
		UpdateLabels(string.Empty);
	}
}
