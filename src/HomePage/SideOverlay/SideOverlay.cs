using UnityEngine;

namespace HomePage.SideOverlay
{
	// A page of a home-page side drawer (OverlayPanelManager): shown, hidden, closed; it may carry the drawer's header.
	public class SideOverlay : MonoBehaviour
	{
		public Header.HeaderMenuInfo HeaderMenuInfo;

		public virtual void Display()
		{
			gameObject.SetActive(true);
		}

		public virtual void Hide()
		{
			gameObject.SetActive(false);
		}

		public virtual void Close()
		{
			CloseAction();
		}

		protected virtual void CloseAction()
		{
			Hide();
		}
	}
}
