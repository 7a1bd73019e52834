/*
 * Two-state button in which state picks index 0 or 1 into iconPaths and labels, and SetButton
 * applies that sprite and the translated label. A press flips the state, Load copies a saved
 * button's state, and Awake shows the serialized state.
 */
using UnityEngine;

public class FooterSwitchButton : FooterSimpleButton {

	[SerializeField]
	protected string[] iconPaths = new string[2];

	[SerializeField]
	protected string[] labels = new string[2];

	[SerializeField]
	protected bool state;

	public override void Load(FooterButtonBehaviour button)
	{
		base.Load(button);
		FooterSwitchButton savedSelection = button as FooterSwitchButton;

		UpdateState(savedSelection.state);
	}

	protected void UpdateState(bool newState)
	{
		state = newState;
		int index = state ? 1 : 0;

		SetButton(index);
	}

	protected override void ButtonPressed()
	{
		state = !state;
		int index = state ? 1 : 0;

		SetButton(index);
	}

	protected void Awake() {
		base.Awake();
		SetButton(state ? 1 : 0);
	}

	private void SetButton(int index)
	{
		// Each array needs exactly two entries; otherwise the icon or label is left unchanged.
		if (icon != null && iconPaths.Length == 2)
		{
			AMTools.ApplySprite(icon, iconPaths[index]);
		}

		if (label != null && labels.Length == 2)
		{
			string labelTranslated = I2.Loc.LocalizationManager.GetTranslation(labels[index]);
			if (string.IsNullOrEmpty(labelTranslated)) labelTranslated = labels[index];

			label.text = labelTranslated;
		}
	}
}
