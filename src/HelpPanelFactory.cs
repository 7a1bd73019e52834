/// <summary>
/// A popup factory that creates HelpPanel instances when first needed and reuses them.
/// </summary>
public class HelpPanelFactory : HomePopupFactory<HelpPanel> { }
