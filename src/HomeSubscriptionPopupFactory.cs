/// <summary>
/// A popup factory that creates SubscriptionPopup instances when first needed and reuses them.
/// </summary>
public class HomeSubscriptionPopupFactory : HomePopupFactory<SubscriptionPopup> { }
