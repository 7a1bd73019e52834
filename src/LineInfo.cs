using UnityEngine;
using System.Collections;

using I2.Loc;



/// <summary>
/// Class used to show an info about a line in the Lines list and in the Airport Info window above planes
/// This class is an UI themed version.
/// </summary>
public class LineInfo : MonoBehaviour {
	
	public UILabel[]		pax;					// Labels zeroTo4
	public GameObject		moreOptionsButton;
	public UILabel			lineFromTo;
	
	public UITexture		texturePays;
	public UILabel			distance;
    public UILabel          ca;
	public UILabel			resultat;
    public UISprite			perf;

    APIJSON.LINE.LineProfile saveNode;
	
	private int flagSize				= 30;		// Flag width and height
	private string fanName;		// fanName used for cache handler
	
	
	
	/// <summary>
	/// Double flag size if HD textures are available for the device
	/// </summary>
	void Awake()
	{
		if(AMTools.isHD)
		{
			flagSize *= 2;
		}
	}
	
	
	/// <summary>
	/// Populates the infos for a selected line.
	/// </summary>
	/// <param name="line">Line</param>
	public void PopulateInfos(APIJSON.LINE.LineProfile line)
	{
        saveNode = line;
		lineFromTo.text = line.name;
		if(line.ca > 999999)
		{
			float doubleValue = line.ca;
			if(line.ca > 1000000000)
            {
                ca.text = AMTools.FormatNumberWithSpace(doubleValue, true).Replace(".", ",")+" $";
			}
			else
            {
				doubleValue = doubleValue / 1000000;
                if(doubleValue > 100)
                {
                    doubleValue = (float)System.Math.Round(doubleValue, 1);
                }
                else if(doubleValue > 10)
                {
                    doubleValue = (float)System.Math.Round(doubleValue, 2);
                }
                else
                {
                    doubleValue = (float)System.Math.Round(doubleValue, 3);
                }
                ca.text = AMTools.FormatNumberWithSpaceAndDecimal(doubleValue, false).Replace(".", ",")+" "+ScriptLocalization.Get("Number/ValueNameMillion")+" $";
			}
		}
		else
		{
			ca.text = AMTools.FormatNumberWithSpace(line.ca, true) + " $";
		}
		distance.text = AMTools.FormatNumberWithSpace(line.distance, false) + " km";
		resultat.text = AMTools.FormatNumberWithSpace(line.benefits, true) + " $";
		switch (line.performance){
		case -1:
			perf.color = AMTools.HexToColor("FF1A00");
			perf.transform.localEulerAngles = new Vector3(0, 0, -90);
			break;
		case 0:
			perf.color = AMTools.HexToColor("FFA300");
			perf.transform.localEulerAngles = new Vector3(0, 0, 0);
			break;
		case 1:
			perf.color = AMTools.HexToColor("A7FF00");
			perf.transform.localEulerAngles = new Vector3(0, 0, 90);
			break;
		}
		SetPaxDetails(0, line.remainingDemand.eco);
		SetPaxDetails(1, line.remainingDemand.bus);
		SetPaxDetails(2, line.remainingDemand.first);
		SetPaxDetails(3, line.remainingDemand.cargo);
		
		string[] fanColors;
		string fanStyle = line.flagPath;
		fanStyle = WWW.UnEscapeURL(fanStyle);
		fanColors = fanStyle.Split('/');
		fanStyle = fanColors[fanColors.Length-2]+"-"+fanColors[fanColors.Length-1];
		
		string[] splittedName = fanStyle.Split('?');
		if(splittedName[0].Contains("png"))
		{
			fanStyle = splittedName[0];
		}
		else
		{
			fanStyle = splittedName[0]+".png";
		}
		
		texturePays.width = flagSize;
		texturePays.height = flagSize;
		fanName = fanStyle;
		Texture2D tex;
		if(CacheHandler.IsItemExisting(fanStyle, out tex))
		{
			texturePays.mainTexture = tex;
		}
		else
		{
			CacheHandler.OnTextureCached += CheckForTexture;
			CacheHandler.AddToCache(line.flagPath, fanStyle, false, true);
		}
	}
	
	
	/// <summary>
	/// Misc
	/// </summary>
	/// <param name="index">Index</param>
	/// <param name="value">Value.</param>
	void SetPaxDetails(int index, float value)
	{
		pax[index].text = AMTools.FormatNumberWithSpace(value, false);
		if(value >= 0)
		{
			pax[index].color = new UnityEngine.Color(69.0f/255.0f, 203.0f/255.0f, 58.0f/255.0f);
		}
		else
		{
			pax[index].color = API_AM_Info._negativeFigureColor;
		}
	}
	
	
	
	/// <summary>
	/// Called back from CacheHandler when an image is freshly downloaded and ready to use
	/// </summary>
	/// <param name="itemName">Item name.</param>
	/// <param name="texture2D">Texture2 d.</param>
	void CheckForTexture(string itemName, Texture2D texture2D)
	{
		if(itemName == fanName)
		{
			texturePays.mainTexture = texture2D;
			CacheHandler.OnTextureCached -= CheckForTexture;
		}
	}
	
	/// <summary>
	/// Destory this instance.
	/// </summary>
	void OnDestroy()
	{
		CacheHandler.OnTextureCached -= CheckForTexture;
	}

    public void OpenRatingManager()
    {
        System.Collections.Hashtable hashParams = new System.Collections.Hashtable();
        hashParams.Add("line", saveNode.id.ToString());
        AMPopupManager.instance.OpenPopupWithParams("Rating Manager", hashParams);
    }
}
