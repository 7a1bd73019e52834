/*
 * A generic factory component that creates one popup from a prefab the first time it is asked and
 * returns that same instance afterwards. When _destroyPopupOnClose is set, the popup destroys
 * itself on close, and the next request instantiates a fresh copy.
 */
using UnityEngine;

public class HomePopupFactory<TPopup> : MonoBehaviour where TPopup : MonoBehaviour, I_InstantiablePopup
{
	[SerializeField] TPopup _popupPrefab;

	TPopup _popup;

	[SerializeField] bool _destroyPopupOnClose;

	public TPopup PopupInstance()
	{
		// Unity's overloaded bool check treats a destroyed popup as missing, so a popup removed by
		// DestroyPopup is rebuilt here.
		if (!_popup)
		{
			_popup = Instantiate(_popupPrefab, transform);

			if (_destroyPopupOnClose)
			{
				// The close action is registered only once, when the instance is created.
				_popup.AddCloseAction(DestroyPopup);
			}
		}

		return _popup;
	}

	void DestroyPopup()
    {
        Destroy(_popup.gameObject);
    }
}
