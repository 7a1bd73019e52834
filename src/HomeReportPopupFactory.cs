/// <summary>
/// A popup factory that creates ReportPlayer instances when first needed and reuses them.
/// </summary>
public class HomeReportPopupFactory : HomePopupFactory<ReportPlayer> { }
