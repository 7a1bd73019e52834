/*
 * Whenever the footer input text changes, the new value is broadcast through the static
 * OnSearchChanged event before the base input handling runs.
 */
using UnityEngine;

public class FooterSearchButton : FooterInput
{
	public delegate void OnSearchChangedHandler(string input);

	public static event OnSearchChangedHandler OnSearchChanged;

	private void SearchChanged(string input)
	{
		if (FooterSearchButton.OnSearchChanged != null)
		{
			FooterSearchButton.OnSearchChanged(input);
		}
	}

	protected override void InputChanged()
	{
		SearchChanged(input.value);
		base.InputChanged();
	}
}
