// The legacy left drawer, written from its callers: the present left overlay panel (LeftOverlayPanelManager) is it.
using UnityEngine;

public class DrawerMover : MonoBehaviour
{
	private static DrawerMover _instance;

	public static DrawerMover Instance
	{
		get
		{
			if (_instance == null)
			{
				_instance = FindObjectOfType<DrawerMover>();
			}
			if (_instance == null)
			{
				_instance = new GameObject("DrawerMover").AddComponent<DrawerMover>();
			}
			return _instance;
		}
	}

	public bool isOpened => LeftOverlayPanelManager.Instance != null && LeftOverlayPanelManager.Instance.IsOpened;

	// Opens the drawer when closed, closes it when open.
	public void OpenDrawer()
	{
		if (LeftOverlayPanelManager.Instance != null)
		{
			LeftOverlayPanelManager.Instance.Toggle();
		}
	}
}
