/// <summary>
/// A popup factory that creates ErrorPopup instances when first needed and reuses them.
/// </summary>
public class HomeErrorPopupFactory : HomePopupFactory<ErrorPopup> { }
