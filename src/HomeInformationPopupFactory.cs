/// <summary>
/// A popup factory that creates MicroPopup instances when first needed and reuses them.
/// </summary>
public class HomeInformationPopupFactory : HomePopupFactory<MicroPopup> { }
