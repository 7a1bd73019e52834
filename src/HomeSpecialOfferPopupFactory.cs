/// <summary>
/// A popup factory that creates SpecialOffer instances when first needed and reuses them.
/// </summary>
public class HomeSpecialOfferPopupFactory : HomePopupFactory<SpecialOffer> {}
