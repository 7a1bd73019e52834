/*
 * Builds one row of a purchasable line list. Initialize copies a line record's price, category,
 * distance, position and code into public fields and fills the name, distance, tax, category
 * sprite and price labels under "Parent". The row subscribes to language changes in OnSpawned and
 * unsubscribes on despawn or destroy. On a language change, only a selected row's price label is
 * rebuilt, using the cached formatted price.
 */
using UnityEngine;
using DG.Tweening;
using I2.Loc;

public class LigneAchatElement : MonoBehaviour {
    public double _price;
    public int _cat;
    public int _dist;
    public int _pos;
    public string _iata;
    public UILabel _durration;
    private GameObject _caracs;

    public bool _isInCat = true;
    public bool _isInRange = true;
    public bool _isInSearch = true;

    private bool isLineSelected;
    private string priceFinalStr;

    void OnSpawned() {
        LocalizationManager.OnLocalizeEvent += LocalizeEvent;
    }

    void Init(APIJSON.LINE.OpenHubLineLine line, int pos, bool isLineSelected) {
        _price = line.price.final;
        _pos = pos;
        _iata = AMTools.UnEscapeCharacters(line.iata);

        // An empty city drops the middle segment, so the label reads iata, " - ", name instead of
        // iata, city and name.
        if (line.city.Equals(string.Empty))
        {
            transform.Find("Parent/Name").GetComponent<UILabel>().text = AMTools.UnEscapeCharacters(line.iata + " - " + line.name);
        }
        else
        {
            transform.Find("Parent/Name").GetComponent<UILabel>().text = AMTools.UnEscapeCharacters(line.iata + " - " + line.city + " - " + line.name);
        }
        _caracs = transform.Find("Parent/Carac").gameObject;
        _caracs.transform.Find("Distance/Label").GetComponent<UILabel>().text = line.distance + " KM";
        _caracs.transform.Find("Taxe/Label").GetComponent<UILabel>().text = AMTools.FormatNumberWithSpace(line.tax, false, false) + " $";

        _cat = line.category;
        // Category 1 hides the category sprite; any other value shows sprite "cat" plus the
        // number, e.g. category 3 gives "cat3".
        if (_cat == 1) {
            transform.Find("Parent/Cat").gameObject.SetActive(false);
        } else {
            transform.Find("Parent/Cat").gameObject.SetActive(true);
            transform.Find("Parent/Cat").GetComponent<UISprite>().spriteName = "cat" + line.category;
        }

        // Only a selected row caches the formatted price, because LocalizeEvent needs it to
        // rebuild the localized prefix without the line record.
        if (isLineSelected)
        {
            priceFinalStr = AMTools.FormatNumberWithSpace(line.price.final, false, false);
            transform.Find("Parent/Price").GetComponentInChildren<UILabel>().text = ScriptLocalization.Get("Popup/PopupAchatLignePays/LineSelected/Price/Label") + priceFinalStr + " $";
        }
        else
        {
            // Unselected rows show the bare formatted price and never change on a language switch.
            transform.Find("Parent/Price").GetComponentInChildren<UILabel>().text = AMTools.FormatNumberWithSpace(line.price.final, false, false) + " $";
        }
        _dist = line.distance;
        // LocalizeEvent reads this flag to decide whether the price label needs relabelling.
        this.isLineSelected = isLineSelected;
    }

    public void Initialize(APIJSON.LINE.OpenHubLineLine line, int pos, bool isLineSelected) {
        Init(line, pos, isLineSelected);
    }

    void OnDespawn() {
        LocalizationManager.OnLocalizeEvent -= LocalizeEvent;
    }

    void OnDespawned() {
        LocalizationManager.OnLocalizeEvent -= LocalizeEvent;
    }

    void OnDestroy() {
        LocalizationManager.OnLocalizeEvent -= LocalizeEvent;
    }

    /// <summary>
    /// Runs while subscribed, i.e. between OnSpawned and despawn or destroy; it prepends the label
    /// text in the new language to the cached price.
    /// </summary>
    void LocalizeEvent() {
        if (isLineSelected)
        {
            transform.Find("Parent/Price").GetComponentInChildren<UILabel>().text = ScriptLocalization.Get("Popup/PopupAchatLignePays/LineSelected/Price/Label") + priceFinalStr + " $";
        }
    }
}
