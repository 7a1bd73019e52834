/*
 * Shows one hub row with its name and flag. UpdateHub stores the hub, shortens the name to fit the
 * label, then calls LoadTexture. LoadTexture builds a cache file name from the flag URL. It then
 * either applies the cached texture at once or waits on the cache's static event, which
 * CheckForFan handles until the matching name arrives. OpenPlaneList passes the stored hub on as
 * JSON.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using APIJSON;

public class HubLigneElement : MonoBehaviour {

    [SerializeField] public UILabel hubName;
    [SerializeField] public UITexture hubFlag;      

    APIJSON.HUBS.Hubs saveNode;

    string fanName;
    int saveWidthLabel;

    public void UpdateHub(APIJSON.HUBS.Hubs hub)
    {        
        saveNode = hub;

        // Free resizing measures the text's natural width. Restoring the saved width leaves
        // charSup as the overflow, e.g. 260 needed minus 200 kept gives 60.
        saveWidthLabel = hubName.width;
        hubName.overflowMethod = UILabel.Overflow.ResizeFreely;
        hubName.text = hub.name;
        int charSup = hubName.width;

        hubName.overflowMethod = UILabel.Overflow.ClampContent;                          
        hubName.width = saveWidthLabel;
        charSup -= hubName.width;
        if (charSup > 0)
        {
            // Finds the character at the label's right edge; the text is cut after it and "..."
            // appended.
            int charToRemove = hubName.GetCharacterIndexAtPosition(new Vector2((hubName.transform.localPosition.x + hubName.width), 0), true);
            string replace = hubName.text;
            replace = replace.Remove(charToRemove + 1);
            replace += "...";
            hubName.text = replace;
        }

        LoadTexture(hub.flagPath);
    }

    public void LoadTexture(string url) {
        string localPath = url;
        localPath = WWW.UnEscapeURL(localPath);
        string[] curSplit = localPath.Split(new char[] { '/' });
        // Joins the last two path segments, so ".../flags/fr.png?v=2" becomes "flags-fr.png?v=2",
        // and the split below drops the query.
        localPath = curSplit[curSplit.Length - 2] + "-" + curSplit[curSplit.Length - 1];
        string[] curSplitTwo = localPath.Split(new char[] { '?' });
        
        if (curSplitTwo[0].Contains("png")) {
            localPath = curSplitTwo[0];
        } else {
            localPath = curSplitTwo[0] + ".png";
        }

        // Kept so CheckForFan ignores textures cached for other names.
        fanName = localPath;
        Texture2D loadedTexture;
        if (CacheHandler.IsItemExisting(localPath, out loadedTexture)) {          
            hubFlag.mainTexture = loadedTexture;
        } else {
            if (this != null) {
                CacheHandler.OnTextureCached += CheckForFan;                
                CacheHandler.AddToCache(url, localPath, false, true);
            }
        }
        hubFlag.width = (AMTools.isHD) ? 80 : 40;
        hubFlag.height = (AMTools.isHD) ? 80 : 40;
    }

    public void CheckForFan(string name, Texture2D texture2D)
    {
        if (name == fanName)
        {
            hubFlag.mainTexture = texture2D;
            CacheHandler.OnTextureCached -= CheckForFan;            
        }
    }

    private void OnDestroy()
    {
        // Unsubscribes when the row is destroyed before its texture arrives, since the static
        // event would otherwise keep calling it.
        CacheHandler.OnTextureCached -= CheckForFan;
    }

    public void OpenPlaneList()
    {
        API_AM_Info.HubJSONSave = JsonUtility.ToJson(saveNode);
        AMPopupManager.instance.OpenPopupWithParams("Plane Agenda", new Hashtable(), false);       
    }
}
