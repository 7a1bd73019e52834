/*
 * Shows one card-holder bonus. Initialize looks up the child widgets on first use, stores the
 * bonus id and, when an aircraft path is given, derives a cache name from it. On a cache miss it
 * subscribes CheckForTexture to CacheHandler.OnTextureCached and requests the download.
 */
using DG.Tweening;
using UnityEngine;
using APIJSON.SHOP.CARDHOLDER;

public class CardHolderBonus : MonoBehaviour {

	int id;

	UILabel title;
	UILabel description;

	UITexture bonusTexture;
	string bonusTextureName;

	bool isInit = false;

	public void SetParameters()
	{
		title = this.transform.Find("").GetComponent<UILabel>();
		description = this.transform.Find("").GetComponent<UILabel>();
		bonusTexture = this.transform.Find("").GetComponent<UITexture>();

		isInit = true;
	}

	public void Initialize(APIJSON.SHOP.CARDHOLDER.CardHolderBonus bonus)
	{
		if (!isInit)
		{
			SetParameters();
		}

		id = bonus.id;

		if (!string.IsNullOrEmpty(bonus.aircraftPath))
        {
            LoadTexture(bonus.aircraftPath);
        }
	}

    public void LoadTexture(string url)
	{
		string contentName = url;
		contentName = WWW.UnEscapeURL(contentName);
		string[] urlSplit = contentName.Split('/');
		// Needs at least one '/' in the URL. For example, ".../planes/jet?v=2" becomes
		// "planes-jet?v=2", then "planes-jet", and finally "planes-jet.png".
		contentName = urlSplit[urlSplit.Length - 2] + "-" + urlSplit[urlSplit.Length - 1];
        string[] model = contentName.Split('?');
        if (model[0].Contains("png"))
            contentName = model[0];
        else
            contentName = model[0] + ".png";

		bonusTextureName = contentName;

		//Check texture in cache
		Texture2D myTexture;
		if (CacheHandler.IsItemExisting(contentName, out myTexture))
		{
		}
		else {
			CacheHandler.OnTextureCached += CheckForTexture;
			CacheHandler.AddToCache(url, contentName, false, true);
		}
	}

	public void CheckForTexture(string name, Texture2D texture)
	{
		// Every cached texture raises this event, so this instance stays subscribed until its own
		// name arrives.
		if (bonusTextureName == name)
		{
			Debug.Log("Item Found");
			CacheHandler.OnTextureCached -= CheckForTexture;

		}

	}
}
