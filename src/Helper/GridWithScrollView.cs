/*
 * Adds control of a UIScrollView to Grid: resetting it, springing it back to the origin,
 * refreshing bounds one frame later, and a cached SpringPanel lookup.
 */
using System.Collections;
using UnityEngine;

namespace Helper
{
	[System.Serializable]
	public class GridWithScrollView : Grid
	{
		public UIScrollView G_ScrollView;
		
		private SpringPanel _springPanel;

		public void ResetPosition()
		{
			G_ScrollView.ResetPosition();
		}

		public void RefreshScrollBar()
		{
			G_ScrollView.StartCoroutine(RefreshScrollBarRoutine());
		}

		public void SpringToZero()
		{
			SpringPanel.Begin(G_ScrollView.gameObject, Vector3.zero, 100);
		}

		private IEnumerator RefreshScrollBarRoutine()
		{
			// Waits one frame, so changes made this frame are included when bounds are measured.
			yield return null;
			G_ScrollView.InvalidateBounds();
			G_ScrollView.RestrictWithinBounds(true);
			G_ScrollView.UpdatePosition();
		}

		public SpringPanel GetSpring()
		{
			// Unity's null check also retries while no SpringPanel is on the scroll view yet.
			if(!_springPanel)
				_springPanel = G_ScrollView.GetComponent<SpringPanel>();
			return _springPanel;
		}
	}
}
