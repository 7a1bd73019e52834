// A home-page button of a feature that this client does not have yet: it opens the information micro popup saying so
// (title: the key given, else the micro popup's own title).
public static class NotInCLE
{
	private const string ComingSoonKey = "BaseTranslation/ComingSoon";

	public static void OpenComingSoonInformationPopup(string titleTranslationKey)
	{
		MicroPopup popup = HomePopupManager.InformationPopup();
		popup.SetContent(I2.Loc.LocalizationManager.GetTermTranslation(ComingSoonKey));
		popup.Open(titleTranslationKey);
	}
}
