namespace HomePage.SideOverlay
{
	// The cash-flow page of the home page's left drawer.
	public class CashFlow : SideOverlay
	{
		public static CashFlow Instance;

		private void Awake()
		{
			if (Instance == null) Instance = this;
		}
	}
}
