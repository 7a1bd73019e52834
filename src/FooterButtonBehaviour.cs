/*
 * Base footer button that shows its optional icon and label on Awake, caches its collider and
 * style applier, and records the applier's current style as the enabled look. Enable toggles the
 * collider and swaps between that recorded style and the serialized inactive style, and Reset
 * re-enables the button.
 */
using UnityEngine;

public class FooterButtonBehaviour : MonoBehaviour
{
	[SerializeField]
	public UISprite background;

	[SerializeField]
	protected UISprite icon;

	[SerializeField]
	protected UILabel label;

	private Collider _collider;

	[Header("Style related")]
	private UISpriteStyleApplier _styleApplier;

	[SerializeField]
	private UISpriteStyleData _inactiveStyle;

	private UISpriteStyleData _enableStyle;

	public virtual void Load(FooterButtonBehaviour savedButton) { }

	public UISprite Icon { get => icon; }

	protected virtual void Awake()
	{
		SetIcon();
		SetLabel();
		_collider = GetComponent<Collider>();
		_styleApplier = GetComponent<UISpriteStyleApplier>();
		// Read only once here, so whatever style the applier holds at Awake becomes the enabled
		// style.
		_enableStyle = _styleApplier?.GetStyle();
	}

	protected void SetIcon()
	{
		if (icon != null)
			icon.gameObject.SetActive(true);
	}

	protected void SetLabel()
	{
			if (label != null)
			label.gameObject.SetActive(true);
	}

	public virtual void Reset()
	{
		Enable(true);
	}

	public void Enable(bool enabled)
	{
		if (_collider != null)
			_collider.enabled = enabled;
		if (_styleApplier != null)
		{
			_styleApplier.SetStyle(enabled ? _enableStyle : _inactiveStyle);
		}
	}
}
