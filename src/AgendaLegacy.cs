using System;
using UnityEngine;

// The older home page's agenda drawer: it slides open and shut, tells when it opened (the tutorial's end popup
// closes then) and holds the anchor of the tutorial's pointing hand.
public class AgendaLegacy : MonoBehaviour
{
	public Transform handAnchor;
	public GameObject handTuto;
	public UITweener drawerTween;
	public bool isOpened;

	public event EventHandler DrawerOpened;

	// Opens the drawer, or shuts it when it is open.
	public void OpenDrawer()
	{
		isOpened = !isOpened;
		if (isOpened)
		{
			drawerTween.PlayForward();
			DisableHandTuto();
			if (DrawerOpened != null)
			{
				DrawerOpened(this, EventArgs.Empty);
			}
		}
		else
		{
			drawerTween.PlayReverse();
		}
	}

	public void DisableHandTuto()
	{
		handTuto.SetActive(false);
	}
}
