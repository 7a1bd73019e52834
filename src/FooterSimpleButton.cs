/*
 * Footer button wrapping a UIButton: Awake shows it and routes its clicks to ButtonPressed, which
 * subclasses override, and OnDestroy clears the click handlers.
 */
using UnityEngine;

public class FooterSimpleButton : FooterButtonBehaviour {

	[SerializeField]
	protected UIButton button;

	[SerializeField]
	public bool IsAGuidedTourExitButton;

	public UIButton Button { get => button; }

	protected void Awake() {
		base.Awake();
		button.gameObject.SetActive(true);
		button.onClick.Add(new EventDelegate(ButtonPressed));
	}

	protected virtual void ButtonPressed() {

	}

	protected virtual void OnDestroy() {
		button.onClick.Clear();
	}
}
