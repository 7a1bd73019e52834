// Language switching, written from its callers: the language is applied to I2 and kept for the next start.
using UnityEngine;

public static class LocalizationHelper
{
	public static void ChangeLanguage(LanguageEnum.Language language)
	{
		I2.Loc.LocalizationManager.CurrentLanguage = language.ToString();
		PlayerPrefs.SetString("Language", language.ToString());
	}

	public static bool IsEnglish()
	{
		return I2.Loc.LocalizationManager.CurrentLanguage == LanguageEnum.Language.English.ToString();
	}
}
