/*
 * Keeps one instance of this manager, destroying any later duplicate in Awake, and serves its
 * delete-livery confirmation popup through a static accessor.
 */
using UnityEngine;

public class LiveryPopupManager : MonoBehaviour {

	private static LiveryPopupManager _instance;

	[SerializeField] private DeleteLiveryPopupFactory _deleteFactory;

	void Awake()
	{
		if (_instance != null && _instance != this)
		{
			Destroy(gameObject);
			return;
		}
		_instance = this;
	}

	public static DeleteLiveryConfirmationPopup DeleteLiveryConfirmation()
	{
		return _instance._deleteFactory.PopupInstance();
	}
}
