/*
 * Shows one country in a selection list: UpdateCountry sets the name label and loads the flag
 * through CacheHandler. The flag comes straight from the cache, or the element subscribes to the
 * cache's success and failure events and requests a download. Each flag, whether loaded or failed,
 * bumps the loading counter of the active screen: the tutorial, line purchase or hub purchase. The
 * element that brings the counter up to that screen's total calls its EndCountryLoading.
 */
using System;
using System.Linq;
using UnityEngine;
using I2.Loc;

public class ligneCountryElement : MonoBehaviour
{
    public UITexture _countryFlag;
    APIJSON.COUNTRY.Country     saveCountry = null;
    string itemName;

	public bool isLine = true;

    public void UpdateCountry(APIJSON.COUNTRY.Country country)
    {
        saveCountry = country;
        GetComponentInChildren<UILabel>().text = country.name;
        LoadTexture(country.flagPath);
    }

    public void LoadTexture(string url)
    {
        string[] fanColors;
        string fanStyle = url;
        fanStyle = WWW.UnEscapeURL(fanStyle);
        fanColors = fanStyle.Split('/');
        // The cache name joins the last two URL path segments: ".../flags/fr.png?v=2" becomes
        // "flags-fr.png?v=2", and the split on '?' below leaves "flags-fr.png".
        fanStyle = fanColors[fanColors.Length - 2] + "-" + fanColors[fanColors.Length - 1];

        string[] splittedName = fanStyle.Split('?');
        if (splittedName[0].Contains("png"))
        {
            fanStyle = splittedName[0];
        }
        else
        {
            fanStyle = splittedName[0] + ".png";
        }
        // Kept so that events raised for any texture can be matched to this element.
        itemName = fanStyle;

        Texture2D tex;
        if (CacheHandler.IsItemExisting(fanStyle, out tex))
        {

            _countryFlag.mainTexture = tex;
            if (API_AM_Info._isInTuto)
            {
                TutoElement7.currentCountryLoading++;
                if (TutoElement7.currentCountryLoading >= TutoElement7.countryNbToLoad)
                {
                    TutoElement7.EndCountryLoading();
                }
            }
			else if(isLine)
			{
				LigneAchatCountry.currentCountryLoading++;
				if (LigneAchatCountry.currentCountryLoading >= LigneAchatCountry.countryNbToLoad)
				{
					LigneAchatCountry.EndCountryLoading();
				}
			}
            else
            {
				HubAchatCountry.currentCountryLoading++;
				if(HubAchatCountry.currentCountryLoading >= HubAchatCountry.countryNbToLoad)
				{
					HubAchatCountry.EndCountryLoading();
				}
            }
        }
        else
            
        {
            // Both handlers are subscribed before AddToCache is called, so they are in place
            // whenever the texture finishes or fails.
            CacheHandler.OnTextureCached += CheckForFan;
			CacheHandler.OnTextureFailedToCache += CacheHandler_OnTextureFailedToCache;
            CacheHandler.AddToCache(url, fanStyle, true, true);
        }
		// The size is set on both branches, and CheckForFan sets it again after a download.
		_countryFlag.width = AMTools.isHD ? 170 : 85;
		_countryFlag.height = AMTools.isHD ? 170 : 85;
    }
	
	void OnDestroy()
	{
		CacheHandler.OnTextureCached -= CheckForFan;
		CacheHandler.OnTextureFailedToCache -= CacheHandler_OnTextureFailedToCache;
	}

	void CacheHandler_OnTextureFailedToCache (string name)
	{
		// A failed flag still counts as loaded, so the screen's counter can reach its total and
		// finish loading.
		if(name == itemName)
		{
			
			if (API_AM_Info._isInTuto)
			{
				TutoElement7.currentCountryLoading++;
				if (TutoElement7.currentCountryLoading >= TutoElement7.countryNbToLoad)
				{
					TutoElement7.EndCountryLoading();
				}
			}
			else if(isLine)
			{
				LigneAchatCountry.currentCountryLoading++;
				if (LigneAchatCountry.currentCountryLoading >= LigneAchatCountry.countryNbToLoad)
				{
					LigneAchatCountry.EndCountryLoading();
				}
			}
			else
			{
				HubAchatCountry.currentCountryLoading++;
				if(HubAchatCountry.currentCountryLoading >= HubAchatCountry.countryNbToLoad)
				{
					HubAchatCountry.EndCountryLoading();
				}
			}
		}
	}
	
	public void CheckForFan(string name, Texture2D texture2D)
	{
		// The events are subscribed through the class and fire for every texture, so the name
		// check keeps each element to its own flag.
		if(name == itemName)
		{
			_countryFlag.mainTexture = texture2D;
			_countryFlag.width = AMTools.isHD ? 170 : 85;
			_countryFlag.height = AMTools.isHD ? 170 : 85;
			if (API_AM_Info._isInTuto)
			{
				TutoElement7.currentCountryLoading++;
				if (TutoElement7.currentCountryLoading >= TutoElement7.countryNbToLoad)
				{
					TutoElement7.EndCountryLoading();
				}
			}
			else if(isLine)
			{
				LigneAchatCountry.currentCountryLoading++;
				if (LigneAchatCountry.currentCountryLoading >= LigneAchatCountry.countryNbToLoad)
				{
					LigneAchatCountry.EndCountryLoading();
				}
			}
			else
			{
				HubAchatCountry.currentCountryLoading++;
				if(HubAchatCountry.currentCountryLoading >= HubAchatCountry.countryNbToLoad)
				{
					HubAchatCountry.EndCountryLoading();
				}
			}
        // Detached after a successful load so later textures no longer reach this element, while
        // OnDestroy detaches both handlers.
        CacheHandler.OnTextureCached -= CheckForFan;
		}
    }
}
