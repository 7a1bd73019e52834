/*
 * Sets the starting language and lets the player change it from a set of flag objects. Start gives
 * each country a SetLanguage click handler that receives that country's own GameObject. It then
 * restores the saved "Language" preference or maps the system language, falling back to English,
 * and shows the matching flag. Because the language is matched against GameObject names, each
 * country object must be named exactly like a localization language.
 */
using UnityEngine;
using I2.Loc;

public class StartLanguageSelector : MonoBehaviour {

	
    public GameObject[] countries;
    public UITexture flagUITexture;
    public GameObject languageSelector;

    private bool isSelectorOpened;

	// Use this for initialization
	void Start ()
    {
		foreach(GameObject country in countries)
        {
            // The delegate is bound by method name, and its single parameter is filled with this
            // country so the click passes it to SetLanguage.
            EventDelegate ed = new EventDelegate(this, "SetLanguage");
            ed.parameters[0].value = country;
            EventDelegate.Add(country.GetComponent<UIEventTrigger>().onClick, ed);
        }
        if (!PlayerPrefs.HasKey("Language"))
        {
            switch (Application.systemLanguage)
            {
                case SystemLanguage.French:
                    LocalizationManager.CurrentLanguage = "French";
                    break;
                case SystemLanguage.Spanish:
                    LocalizationManager.CurrentLanguage = "Spanish";
                    break;
                case SystemLanguage.German:
                    LocalizationManager.CurrentLanguage = "German";
                    break;
                default:
                    LocalizationManager.CurrentLanguage = "English";
                    break;
            }
        }
        else
        {
            LocalizationManager.CurrentLanguage = PlayerPrefs.GetString("Language");
        }
        // If no country name matches the current language, the flag texture is left as it was.
        foreach(GameObject country in countries)
        {
            if (country.name == LocalizationManager.CurrentLanguage)
                UpdateLanguageSprite(country.GetComponent<UITexture>().mainTexture);
        }
	}

    public void SwitchLanguageSelector()
    {
        if(!isSelectorOpened)
        {
            languageSelector.SetActive(true);
            isSelectorOpened = true;
        }
        else
        {
            languageSelector.SetActive(false);
            isSelectorOpened = false;
        }
    }

    public void SetLanguage(GameObject Language)
    {
        LocalizationManager.CurrentLanguage = Language.name;
        // Cached localized values are cleared so text is looked up again in the new language.
        AMTools.ClearLocalizationValues();
        PlayerPrefs.SetString("Language", Language.name);
        UpdateLanguageSprite(Language.GetComponent<UITexture>().mainTexture);
        // Toggles the selector; since it was open for the click, this closes it.
        SwitchLanguageSelector();
    }

    void UpdateLanguageSprite(Texture flagTexture)
    {
        flagUITexture.mainTexture = flagTexture;
    }
}
