/*
 * Shows one article: its header image and a hidden block of content that can be opened. Initialize
 * turns url into a .png cache file name and puts the cached texture on the head sprite. If the
 * texture is not cached, it asks CacheHandler to download it, or waits for OnEnable when the
 * parent is inactive. LoadArticleContenus must run before LoadArticleReaction and OpenArticle,
 * because it sets articleContenu. Initialize creates listContenus, which both loaders add to. size
 * is a running height: each reaction is placed at -size and then adds its own height.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using APIJSON;
using APIJSON.GAZETTE;

public class Article : MonoBehaviour
{
    [SerializeField]
    private GameObject descriptionPrefab;
    [SerializeField]
    private GameObject reactionPrefab;

    public string url;
    public string articleDescription;

    public int size;
    /// <summary>
    /// Created in Initialize, so both content loaders need Initialize to have run first.
    /// </summary>
    private List<GameObject> listContenus;
    /// <summary>
    /// Holds the file name that CheckForArticleTexture compares against, because OnTextureCached
    /// fires for every cached item and not just this article's image.
    /// </summary>
    private string cachedPlaneTextureName;
    private bool imageLoaded;
    private GameObject articleContenu;
    private GameObject articleDescriptionGO;
    /// <summary>
    /// Set when the download has to wait for this object to be enabled. OnEnable uses it and then
    /// clears it.
    /// </summary>
    private bool loadTextureOnEnable;
    private string fileName;

    public void Initialize()
    {
        // Once a texture is shown, a repeat call does nothing, which also leaves listContenus as
        // it was.
        if (imageLoaded)
            return;

        listContenus = new List<GameObject>();

        fileName = url;
        fileName = WWW.UnEscapeURL(fileName);
        // The file name is the last path segment with the query removed, and it always ends in
        // .png. For example, ".../img/photo%20a.jpg?v=2" unescapes to "photo a.jpg?v=2", becomes
        // "photo a.jpg", and then "photo a.jpg.png". A name that contains "png" anywhere is kept
        // as it is.
        string[] parts = fileName.Split('/');
        fileName = parts[parts.Length-1];
        
        string[] parts2 = fileName.Split('?');
        if (parts2[0].Contains("png"))
            fileName = parts2[0];
        else
            fileName = parts2[0] + ".png";
        
        cachedPlaneTextureName = fileName;
        Debug.Log("TEXTURE FILENAME:" + fileName);
        
        Texture2D imageAd;


        // systemMemorySize is in megabytes. Devices with 512 MB or less take the cache lookup that
        // also resizes the texture.
        if (SystemInfo.systemMemorySize > 512)
        {
            

            if (CacheHandler.IsItemExisting(fileName, out imageAd))
            {

                transform.Find("Article Head/Head Sprite").GetComponent<UITexture>().mainTexture = imageAd;
                if (AMTools.isHD)
                {
                    // In HD the widget doubles its current size. For example, 300x150 becomes
                    // 600x300.
                    transform.Find("Article Head/Head Sprite").GetComponent<UITexture>().SetDimensions((int)transform.Find("Article Head/Head Sprite").GetComponent<UITexture>().localSize.x * 2, (int)transform.Find("Article Head/Head Sprite").GetComponent<UITexture>().localSize.y * 2);
                }
                imageLoaded = true;

            }
        }
        else
        {
            if(CacheHandler.IsItemExistingThenResize(fileName, out imageAd))
            {
                transform.Find("Article Head/Head Sprite").GetComponent<UITexture>().mainTexture = imageAd;
                if (AMTools.isHD)
                {
                    transform.Find("Article Head/Head Sprite").GetComponent<UITexture>().SetDimensions((int)transform.Find("Article Head/Head Sprite").GetComponent<UITexture>().localSize.x * 2, (int)transform.Find("Article Head/Head Sprite").GetComponent<UITexture>().localSize.y * 2);
                }
                imageLoaded = true;
            }
        }

        if (!imageLoaded)
        {

            // When the parent is active, the download is requested now. Otherwise it is deferred
            // until OnEnable, so the request and the subscription happen only once the article is
            // shown.
            if (transform.parent.gameObject.activeSelf)
            {
                CacheHandler.AddToCache(url, fileName, false, true);
                CacheHandler.OnTextureCached += CheckForArticleTexture;
            }
            else
                loadTextureOnEnable = true;

           
        }
    }

    void OnEnable()
    {
        if(loadTextureOnEnable)
        {
            CacheHandler.AddToCache(url, fileName, false, true);
            CacheHandler.OnTextureCached += CheckForArticleTexture;
            loadTextureOnEnable = false;
        }


    }

    void OnDestroy()
    {
        // OnTextureCached is a static event, so the handler must be removed here or later cache
        // events would still call into this destroyed object.
        CacheHandler.OnTextureCached -= CheckForArticleTexture;
    }

    /// <summary>
    /// Handles the download result. It ignores items with other names, shrinks the texture on
    /// devices under 1024 MB, shows it the same way Initialize does, and then unsubscribes so it
    /// runs only once.
    /// </summary>
    private void CheckForArticleTexture(string itemName, Texture2D texture)
    {
        if (itemName == cachedPlaneTextureName)
        {

            int imageMinSize = 0;
            if (AMTools.isHD)
                imageMinSize = 1024;
            else
                imageMinSize = 1024;

            if (SystemInfo.systemMemorySize < imageMinSize)
            {
                Debug.Log("Low Memory Device, reducing plane size");
                AMTools.ResizeTexture(ref texture);
            }


            transform.Find("Article Head/Head Sprite").GetComponent<UITexture>().mainTexture = texture;
            if (AMTools.isHD)
            {
                transform.Find("Article Head/Head Sprite").GetComponent<UITexture>().SetDimensions((int)transform.Find("Article Head/Head Sprite").GetComponent<UITexture>().localSize.x * 2, (int)transform.Find("Article Head/Head Sprite").GetComponent<UITexture>().localSize.y * 2);
            }
            imageLoaded = true;
            CacheHandler.OnTextureCached -= CheckForArticleTexture;
        }
    }

    /// <summary>
    /// Builds the hidden content block and starts size with the header sprite height, then adds the
    /// description height and a gap. In HD, with size 0, a 300-high header and a 120-high
    /// description give 300+120+200 = 620. size keeps accumulating, so call Reset before
    /// rebuilding.
    /// </summary>
    public void LoadArticleContenus()
    {       
        articleContenu = transform.Find("Contenu").gameObject;
        // Content starts hidden. OpenArticle toggles it.
        articleContenu.SetActive(false);
        size += (int)GetComponent<UISprite>().localSize.y;
        //description
        articleDescriptionGO = NGUITools.AddChild(articleContenu, descriptionPrefab);
        articleDescriptionGO.GetComponent<UILabel>().text = this.articleDescription;
        if (AMTools.isHD)
        {
            articleDescriptionGO.transform.localPosition = new Vector3(10, -280, 0);
        }
        else
        {
            articleDescriptionGO.transform.localPosition = new Vector3(5, -140, 0);
        }
        listContenus.Add(articleDescriptionGO);
        size += (int)articleDescriptionGO.GetComponent<UILabel>().localSize.y;
        if (AMTools.isHD)
        {
            size += 200;
        }
        else
        {
            size += 80;
        }
    }

    /// <summary>
    /// Adds one reaction below everything placed so far, at y = -size. HTML-style tags become NGUI
    /// markup: &lt;br&gt; becomes a newline, and &lt;b&gt;/&lt;u&gt;/&lt;i&gt; become [b]/[u]/[i].
    /// A link becomes [url=...][009fff][u]text[/u][-][/url], which colours and underlines it.
    /// %director% becomes the director's name.
    /// </summary>
    public GameObject LoadArticleReaction(Reaction reaction)
    {
        GameObject tempReaction = NGUITools.AddChild(articleContenu, reactionPrefab);
        tempReaction.transform.Find("ButtonBackground/Text").GetComponent<UILabel>().text = reaction.title;
        tempReaction.transform.Find("Description").GetComponent<UILabel>().text = reaction.description.Replace("<br>", "\n").Replace("<b>", "[b]").Replace("</b>", "[/b]").Replace("<u>", "[u]").Replace("</u>", "[/u]").Replace("<i>", "[i]").Replace("</i>", "[/i]").Replace("<a href=\"", "[url=").Replace("\"target=\"_blank\">", "][009fff][u]").Replace("</a>", "[/u][-][/url]").Replace("%director%", ResumeCompagnie.DirectorName);
        if (AMTools.isHD)
        {
            tempReaction.transform.localPosition = new Vector3(10, -size, 0);
        }
        else
        {
            tempReaction.transform.localPosition = new Vector3(5, -size, 0);
        }
        if (reaction.effects != null)
        {
            for (int j = 0; j < reaction.effects.Length; j++)
            {
                // Each effect with a non-empty description is added to the Effet label as its own
                // bullet line.
                if (reaction.effects[j].description != string.Empty)
                {
                    UILabel effectLabel = tempReaction.transform.Find("Effet").GetComponent<UILabel>();
                    effectLabel.text = effectLabel.text + "\n•" + reaction.effects[j].description.Replace("<br>", "\n").Replace("<b>", "[b]").Replace("</b>", "[/b]").Replace("<u>", "[u]").Replace("</u>", "[/u]").Replace("<i>", "[i]").Replace("</i>", "[/i]").Replace("<a href=\"", "[url=").Replace("\"target=\"_blank\">", "][009fff][u]").Replace("</a>", "[/u][-][/url]").Replace("%director%", ResumeCompagnie.DirectorName);
                }
            }
        }
        // The next reaction starts below this one. In SD, heights of 60 + 40 + 20 plus the 60 gap
        // add 180 to size.
        size += (int)tempReaction.transform.Find("ButtonBackground").GetComponent<UISprite>().localSize.y;
        size += (int)tempReaction.transform.Find("Description").GetComponent<UILabel>().localSize.y;
        size += (int)tempReaction.transform.Find("Effet").GetComponent<UILabel>().localSize.y;
        if (AMTools.isHD)
        {
            size += 120;
        }
        else
        {
            size += 60;
        }
        listContenus.Add(tempReaction);
        return tempReaction;
    }

    public void OpenArticle(bool open)
    {
        Debug.Log("OPEN ARTICLE");
        articleContenu.SetActive(open);
        // Resizes the description's collider so it matches the label's size after the block is
        // toggled.
        articleDescriptionGO.GetComponent<UIWidget>().ResizeCollider();
    }

    public void Reset()
    {
        // Only the height counter is cleared. Children already added to the content block stay.
        size = 0;
    }
}
