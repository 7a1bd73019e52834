/*
 * Keeps a copy of a text field's content as it changes, so another footer input can restore it
 * through Load; Reset empties both the field and the copy.
 */
using UnityEngine;

public class FooterInput : FooterButtonBehaviour {
	[SerializeField]
	protected UIInput input;
    private string savedText;

    public override void Load(FooterButtonBehaviour button)
    {
        base.Load(button);
        FooterInput savedSelection = button as FooterInput;
        input.value = savedSelection.savedText;
    }

    protected void Awake()
    {
        base.Awake();
        input.onChange.Add(new EventDelegate(InputChanged));
    }

	protected virtual void InputChanged()
    {
        savedText = input.value;
    }

    private void OnDestroy()
    {
        input.onChange.Clear();
    }

    public override void Reset()
    {
        base.Reset();
        input.value = string.Empty;
        // Called directly so savedText is emptied along with the field.
        InputChanged();
    }
}
