using UnityEngine;

// Beside the loading gauge: the line that says what the loading is doing.
public class LoadingHelpSwitcher : MonoBehaviour
{
	[SerializeField] private UILabel _helpLabel;

	public void SetText(string text)
	{
		_helpLabel.text = text;
	}
}
