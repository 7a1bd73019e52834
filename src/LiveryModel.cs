/*
 * One aircraft tile in the aircraft grid. The name label and the texture are optional and skipped
 * when null. The picture is loaded from the aircraft's skin picture, the button runs the given
 * callback, and the Selector is exposed so the grid can link it with the other tiles.
 */
using Helper;
using UnityEngine;

public class LiveryModel : MonoBehaviour
{
	[SerializeField] private UITexture _texture;
	[SerializeField] private UILabel _name;
	[SerializeField] private UIButton _button;
	[SerializeField] private Selector _selector;
	public Selector Selector
	{
		get
		{
			return _selector;
		}
	}

	public void Init(APIJSON.SKINSSHOP.Aircraft aircraft, EventDelegate.Callback callback)
	{
		if (_name != null)
		{
			_name.text = aircraft.name;
		}
		if (_texture != null)
		{
			WebTextureHelper.Instantiate(aircraft.skinPicture.GetDefaultResolution(), _texture, null).Load(1f, true, null);
		}
		_button.onClick.Add(new EventDelegate(callback));
	}

	public void SetSelectors(System.Collections.Generic.List<Selector> otherSelector)
	{
		_selector.SetOtherSelectors(otherSelector);
	}
}
