/*
 * Displays one workshop bonus: a price and label on a button, a main image and, when the bonus has
 * an aircraft picture, an overlay image on the AircraftText child. Init runs a coroutine that
 * copies the bonus data, picks the normal or ended image by availability, and loads the overlay.
 * Images come from CacheHandler under a key built from the URL. On a cache miss, CheckForItem or
 * CheckForPlane is subscribed to OnTextureCached, and each handler unsubscribes once its own image
 * arrives. Validate switches the element to its ended look.
 */
using UnityEngine;
using System.Collections;
using APIJSON.SHOP.WORKSHOP;
using System.Collections.Generic;

public class BoutiqueAtelierElement : MonoBehaviour {

    /// <summary>
    /// The identifier.
    /// </summary>
    public string id;

    /// <summary>
    /// The amount.
    /// </summary>
    public double amount;

    /// <summary>
    /// The label.
    /// </summary>
    public string label;

    /// <summary>
    /// The tooltip.
    /// </summary>
    public string tooltip;

    /// <summary>
    /// The price.
    /// </summary>
    UILabel _price;

    /// <summary>
    /// The description.
    /// </summary>
    UILabel _desc;

    /// <summary>
    /// The texture.
    /// </summary>
    GameObject _texture;

    /// <summary>
    /// The name of the item.
    /// </summary>
    string itemName;
    string planeName;

    GameObject _texture2;

    string _validateText;
    WorkshopBonus _save;

    public bool isAircraft;

    #region INITIALISATION
    
    /// <summary>
    /// Caches the labels and uses this object's own UITexture for the main image.
    /// </summary>
    private void Start()
    {
        _texture = this.gameObject;
        _price = transform.Find("Btn/Price").GetComponent<UILabel>();
        _desc = transform.Find("Btn/BlaBla").GetComponent<UILabel>();
    }

    /// <summary>
    /// Sets up the infos.
    /// </summary>
    /// <param name="bonus">Bonus.</param>
    IEnumerator Initialisation(WorkshopBonus bonus)
    {
        _save = bonus;
        this.id = bonus.id.ToString();
        this.amount = bonus.amount;
        this.label = bonus.label;
        this.tooltip = bonus.tooltip;

        if (!string.IsNullOrEmpty(bonus.picturesPath.aircraft))
        {
            isAircraft = true;
        }

        // Waiting one frame lets Start assign _price and _desc when Init is called right after the
        // element is created.
        yield return null;
        _price.text = AMTools.FormatNumberWithSpace(bonus.amount, false, false);
        _desc.text = bonus.label;

        // Kept so Validate can later show the ended image without needing the bonus again.
        _validateText = bonus.picturesPath.ended;

        if (bonus.isAvailable)
        {
            transform.Find("Btn").gameObject.SetActive(true);

            LoadTexture(bonus.picturesPath.defaultPath, true);
        }
        else
        {
            // An unavailable bonus loses its collider, so it cannot be clicked, and shows its
            // ended picture.
            GetComponent<BoxCollider>().enabled = false;
            LoadTexture(bonus.picturesPath.ended, true);
        }

        yield return null;


        if (!string.IsNullOrEmpty(bonus.picturesPath.aircraft))
        {
            _desc.text = bonus.label;
            // _texture2 must be set before LoadTexture is called with false, because that call
            // writes the overlay into it.
            _texture2 = transform.Find("AircraftText").gameObject;
            transform.Find("AircraftText").gameObject.SetActive(true);


            LoadTexture(bonus.picturesPath.aircraft, false);
        }

        if (!string.IsNullOrEmpty(bonus.picturesPath.aircraft) && !bonus.isAvailable)
        {
            // The grey, partly transparent tint marks the overlay of a bonus that is not
            // available; Validate applies the same tint.
            transform.Find("AircraftText").GetComponent<UITexture>().color = new Color(0.410f, 0.410f, 0.410f, 0.870f);
        }
    }

    #endregion
    #region METHODES
    /// <summary>
    /// Validate this instance.
    /// </summary>
    public void Validate()
    {
        transform.Find("Btn").gameObject.SetActive(false);
        LoadTexture(_validateText, true);
        GetComponent<BoxCollider>().enabled = false;

        if (!string.IsNullOrEmpty(_save.picturesPath.aircraft))
        {
            transform.Find("AircraftText").GetComponent<UITexture>().color = new Color(0.410f, 0.410f, 0.410f, 0.870f);
        }
    }

    /// <summary>
    /// Loads the texture.
    /// </summary>
    /// <param name="url">URL.</param>
    /// <param name="isItem">If set to <c>true</c> is item.</param>
    public void LoadTexture(string url, bool isItem)
    {
        // Builds the cache key from the last two path segments joined by a dash, drops the query
        // string, and adds .png when no "png" appears anywhere in the name. Example:
        // "a/shop/items/sword.png?v=3" becomes "items-sword.png", and "a/shop/items/sword" becomes
        // "items-sword.png". The URL needs at least one '/'.
        string name = url;
        name = WWW.UnEscapeURL(name);
        string[] array = name.Split(new char[]
        {
            '/'
        });

        name = array[array.Length - 2] + "-" + array[array.Length - 1];

        string[] array2 = name.Split(new char[]
        {
            '?'
        });

        if (array2[0].Contains("png"))
        {
            name = array2[0];
        }
        else
        {
            name = array2[0] + ".png";
        }

        // isItem chooses between the main image and the aircraft overlay; the key is stored so the
        // cache callback can recognise it.
        if (isItem)
        {
            itemName = name;
        }
        else
        {
            planeName = name;
        }

        Texture2D t2;

        if (CacheHandler.IsItemExisting(name, out t2))
        {
            if (isItem)
            {
                _texture.GetComponent<UITexture>().mainTexture = t2;
            }
            else
            {
                _texture2.GetComponent<UITexture>().mainTexture = t2;
            }
        }
        else
        {
            if (isItem)
            {
                CacheHandler.OnTextureCached += CheckForItem;
            }
            else
            {
                CacheHandler.OnTextureCached += CheckForPlane;
            }

            // The full URL is used for the download and the derived name as the cache key.
            CacheHandler.AddToCache(url, name, false, true);
        }
    }
    /// <summary>
    /// Checks for item.
    /// </summary>
    /// <param name="name">Name.</param>
    /// <param name="texture">Texture.</param>
    public void CheckForItem(string name, Texture2D texture)
    {
        // Any cached texture can reach this handler, so only the name of this element's latest
        // main-image request is accepted.
        if (name == itemName)
        {
            Dictionary<string, object> objs = new Dictionary<string, object>();
            objs.Add("name", name);
            objs.Add("texture", texture);
            objs.Add("this._texture", _texture);

            // The assignment is passed to AMTools.CallBackFunction together with a label, this
            // object and the values involved.
            AMTools.CallBackFunction<System.NullReferenceException>("BoutiqueAtelierElement.CheckForItem",
                this.gameObject,
                objs,
                () =>
            {
                _texture.GetComponent<UITexture>().mainTexture = texture;
            });

            // Unsubscribing after the match stops the handler from running for later textures.
            CacheHandler.OnTextureCached -= CheckForItem;
        }
    }
    /// <summary>
    /// Checks for plane.
    /// </summary>
    /// <param name="name">Name.</param>
    /// <param name="texture">Texture.</param>
    public void CheckForPlane(string name, Texture2D texture)
    {
        // Same as CheckForItem, but for the aircraft overlay key and _texture2.
        if (name == planeName)
        {
            Dictionary<string, object> objs = new Dictionary<string, object>();
            objs.Add("name", name);
            objs.Add("texture", texture);
            objs.Add("this._texture2", _texture2);

            AMTools.CallBackFunction<System.NullReferenceException>("BoutiqueAtelierElement.CheckForPlane",
                this.gameObject,
                objs,
                () =>
            {
                _texture2.GetComponent<UITexture>().mainTexture = texture;
            });

            CacheHandler.OnTextureCached -= CheckForPlane;
        }
    }
    #endregion

    private void Update()
    {
    }

    /// <summary>
    /// Init the specified bonus.
    /// </summary>
    /// <param name="bonus">Bonus.</param>
    public void Init(WorkshopBonus bonus)
    {
        // Runs the setup as a coroutine because it waits a frame between its steps.
        StartCoroutine(Initialisation(bonus));
    }
}
