/// <summary>
/// Market variant: the owner starts as "marketAndZendara" and the footer style is "livery_market".
/// The footer livery selection 0, 1 or 2 sets the owner to marketAndZendara, market or zendara and
/// refreshes the skins. Other values refresh with the owner unchanged. Subscribed in
/// InitFilterCallbacks and removed in Clean.
/// </summary>
public class LiveryMarket : LiveryManager
{
	protected override void Clean()
	{
		FooterSelectLiveryButton.OnLiverySelectionChanged -= OnLiverySelectionChanged;
		base.Clean();
	}

	protected override void InitFilterCallbacks()
	{
		base.InitFilterCallbacks();
		FooterSelectLiveryButton.OnLiverySelectionChanged += OnLiverySelectionChanged;
	}

	protected override void SetFooter()
	{

		footerStyle = "livery_market";
		base.SetFooter();
	}

	void OnLiverySelectionChanged(int category)
	{
		switch (category)
		{
			case 0:
				skinOwner = "marketAndZendara";
				break;
			case 1:
				skinOwner = "market";
				break;
			case 2:
				skinOwner = "zendara";
				break;
		}
		RefreshSkins();
	}

	protected override void SetSkinOwner()
	{
		skinOwner = "marketAndZendara";
	}


}
