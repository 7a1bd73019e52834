/// <summary>
/// A popup factory that creates NextFlightPopup instances when first needed and reuses them.
/// </summary>
public class HomeNextFlightPopupFactory : HomePopupFactory<NextFlightPopup> { }
