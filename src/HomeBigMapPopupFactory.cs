/// <summary>
/// A popup factory that creates BigMapPopup instances when first needed and reuses them.
/// </summary>
public class HomeBigMapPopupFactory : HomePopupFactory<BigMapPopup> { }
