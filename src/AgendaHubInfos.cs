/*
 * Shows one hub from a JSON node: the label gets the name, and the flag texture comes from the
 * cache or is requested and applied later through a cached-texture event. UpdateHub stores the
 * node, which OpenPlaneList later hands to the plane popup as a static JSON string.
 */
using UnityEngine;
using System;
using SimpleJSON;

public class AgendaHubInfos : MonoBehaviour 
{

	public UILabel hubName;
	public UITexture hubFlag;
	int hubID;
	JSONNode saveNode;
	string flagName;

	public void UpdateHub (JSONNode node)
	{
		saveNode = node;
		// The label keeps only the text before the first " - ", e.g. "Paris - CDG" shows "Paris".
		hubName.text = node["name"].Value.Split(new string[]{ " - "}, StringSplitOptions.RemoveEmptyEntries)[0];
		hubID = node["id"].AsInt;

		LoadTexture (node["flagPath"].Value);
	}

	public void LoadTexture(string url)
	{
		string texName = url;
		texName = WWW.UnEscapeURL(texName);
		string[] parts = texName.Split('/');
		// The cache key joins the last two URL path segments, drops any query and adds ".png"
		// unless "png" already appears, e.g. ".../flags/fr.png?v=2" gives "flags-fr.png".
		texName = parts[parts.Length-2]+"-"+parts[parts.Length-1];
		string[] parts2 = texName.Split('?');
		if (parts2[0].Contains("png"))
		{
			texName = parts2[0];
		}else{ 
			texName = parts2[0]+".png";
		}
		
		flagName = texName;

		Texture2D t;

		if(CacheHandler.IsItemExisting(texName, out t))
		{
			hubFlag.mainTexture = t;
		}else{
			// The handler is subscribed before the request; it ignores other names and
			// unsubscribes once its own flagName arrives.
			CacheHandler.OnTextureCached += CheckForFan;
			CacheHandler.AddToCache( url,texName,false,true);
		}

		hubFlag.width = AMTools.isHD ? 174 : 87;
		hubFlag.height = AMTools.isHD ? 174 : 87;

	}
	
	public void CheckForFan(string name, Texture2D texture)
	{
		if(name == flagName)
		{
			hubFlag.mainTexture = texture;
			CacheHandler.OnTextureCached -= CheckForFan;
		}
	}		

	public void OpenPlaneList()
	{
		API_AM_Info.HubJSONSave = saveNode.ToString();
		AMPopupManager.instance.OpenPopup("Plane Agenda", false);
	}
}
