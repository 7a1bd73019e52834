using UnityEngine;
using APIJSON;
using APIJSON.HUBS;

/// <summary>
/// Shows one hub's summary: a name prefix, a flag, revenue and profit figures, and a color for its
/// performance. Flags come from the texture cache when present. Otherwise the flag is queued for
/// caching, and the CheckForFan callback applies it when a texture with the matching name arrives.
/// </summary>
public class HubInfo : MonoBehaviour {

	private int sellPrice;
	public UITexture texture;
	public UILabel nameHub;
	public UILabel caFigure;
	public UILabel resultatFigure;
	public UISprite performance;
	public Hubs hubSave;

	private string itemName;

	private int idHub = -1;
	private int idAirport = -1;

	/// <summary>
	/// 34 pixels, doubled to 68 in HD by Awake.
	/// </summary>
	int flagSize = 34;

	void Awake()
	{
		if(AMTools.isHD)
			flagSize *= 2;
	}
	
	public void CreateHub(string url, int idHub)
	{
		this.idHub = idHub;
		LoadTexture(url);
	}
	
	public void PopulateInfos(Hubs hub)
	{
		hubSave = hub;
		// Keeps only the text before the first '-', so "CDG - Paris" becomes "CDG /".
		nameHub.text = hub.name.Split('-')[0] + "/";
		idHub = hub.id;
		idAirport = hub.airportId;
		LoadTexture(hub.flagPath);
		caFigure.text = AMTools.FormatNumberWithSpace(hub.ca, true, false) + " $";
		resultatFigure.text = AMTools.FormatNumberWithSpace(hub.benefits, true, false) + " $";
		// Only -1, 0 and 1 set a color; any other value leaves the sprite color as it is.
		switch(hub.performance)
		{
			case -1: performance.color = AMTools.HexToColor("FF1A00"); break; 
			case 0: performance.color = AMTools.HexToColor("FFA300"); break; 
			case 1: performance.color = AMTools.HexToColor("A7FF00"); break; 
		}
	}
	
	public int GetID()
	{
		return idHub;
	}
	
	public int GetSellPrice()
	{
		return sellPrice;
	}
	
	public int GetAirportID()
	{
		return idAirport;
	}
	
	public void LoadTexture(string url)
	{
		string s = url;

		s = WWW.UnEscapeURL(s);

		string[] tmp = s.Split('/');
		// The cache key joins the last two path segments, so the URL needs at least one '/'. For
		// example, "a/flags/fr.png?v=2" gives "flags-fr.png" once the query is cut. A name without
		// "png" gets ".png" appended.
		s = tmp[tmp.Length - 2] + "-" + tmp[tmp.Length - 1];

		string[] tmp2 = s.Split('?');
		
		if(tmp2[0].Contains("png"))
			s = tmp2[0];
		else s = tmp2[0] + ".png";

		itemName = s;
		Texture2D tPreview;

		if(CacheHandler.IsItemExisting(s, out tPreview))
		{
			texture.mainTexture = tPreview;
		}
		else
		{
			// The raw URL is downloaded while the derived name is the key. CheckForFan compares
			// that name before applying the texture.
			CacheHandler.OnTextureCached += CheckForFan;
			CacheHandler.AddToCache(url, s, false, true);
		}		

		texture.width = flagSize;
		texture.height = flagSize;	
	}

	public void CheckForFan(string name, Texture2D texture2D)
	{
		if(itemName == name)
		{
			texture.mainTexture = texture2D;
			texture.width = flagSize;
			texture.height = flagSize;

			CacheHandler.OnTextureCached -= CheckForFan;
		}
	}

	void OnDestroy()
	{
		CacheHandler.OnTextureCached -= CheckForFan;
	}
}
