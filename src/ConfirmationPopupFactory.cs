/// <summary>
/// A popup factory that creates ConfirmationPopup instances when first needed and reuses them.
/// </summary>
public class ConfirmationPopupFactory : HomePopupFactory<ConfirmationPopup> { }
