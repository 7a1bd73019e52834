/*
 * Fills one incident row that can flip between a normal and a detail view; the class is marked
 * obsolete. Set writes the labels and chooses the title and icon from the incident level. It
 * formats the cost differently for English, wires the aircraft button, and starts loading the
 * aircraft and illustration textures. Each loader builds a cache name from the URL and applies a
 * cached texture directly. If the texture is not cached yet, the loader subscribes to
 * CacheHandler.OnTextureCached, and its handler applies the texture and unsubscribes only when the
 * announced name matches. OpenDetail swaps the two views and records the current state in
 * detailOpened.
 */
using System;
using System.Collections;
using UnityEngine;
using APIJSON.MAINTENANCE;
using I2.Loc;

[Obsolete]
public class LineIncidentEntry : MonoBehaviour 
{
    #region Inspector Variables Declaration
    public UILabel FlightStatusLabel;
    public UILabel FlightScheduleLabel;
    public UILabel IncidentCostLabelNormalMode;
    public UILabel AircraftModelNameLabel;
    public UILabel AircraftNameLabel;
    public UILabel WearRateLabel;
    public UILabel IncidentDescriptionLabel;
    public UILabel IncidentCostLabel;
    public UITexture[] IllustrationUITextures;
    public UITexture AircraftTexture;
    public UISprite IncidentLevelSprite;

    [SerializeField]
    UIElementToggler AircraftButtonToggler;
    public UIButton AircraftButton;

    public GameObject NormalMode;
    public GameObject DetailMode;
    #endregion

    private string aircraftPictureName;
    private string illustrationPictureName;

    private Incident m_incident;

    /// <summary>
    /// Tracks which view is showing; it starts false, so the first OpenDetail call shows the detail
    /// view.
    /// </summary>
    private bool detailOpened;
    public void Set(Incident incident)
    {
        m_incident = incident;

        DateTime hour = AMTools.GetDateTime(incident.flight.takeOffTime.date);

        // Levels 2 and above count as critical; anything lower, including 0 or negative values, is
        // treated as minor.
        if (incident.incidentModel.lvl>= 2)
        {
            FlightStatusLabel.text = LocalizationManager.GetTranslation("Prefab/ListeLigne/IncidentEntry/Title/Critical");
            // #HOUR# becomes the zero-padded take-off time; for example, 9:05 gives "09h05".
            FlightScheduleLabel.text = LocalizationManager.GetTranslation("Prefab/ListeLigne/IncidentEntry/Subtitle/Critical").Replace("#HOUR#", hour.Hour.ToString("00") + "h" + hour.Minute.ToString("00"));

            // Only level 3 gets its own icon; level 2, and any level above 3, uses incident_2.
            if (incident.incidentModel.lvl == 3)
                IncidentLevelSprite.spriteName = "incident_3";
            else
                IncidentLevelSprite.spriteName = "incident_2";
        }
        else
        {
            FlightStatusLabel.text = LocalizationManager.GetTranslation("Prefab/ListeLigne/IncidentEntry/Title/Minor");
            FlightScheduleLabel.text = LocalizationManager.GetTranslation("Prefab/ListeLigne/IncidentEntry/Subtitle/Minor").Replace("#HOUR#", hour.Hour.ToString("00") + "h" + hour.Minute.ToString("00"));
            IncidentLevelSprite.spriteName = "incident_1";
        }

        // English puts the dollar sign before the number ("- $" then the amount); other languages
        // put it after the amount.
        if (LocalizationManager.CurrentLanguage == "English")
            IncidentCostLabelNormalMode.text = "- $" + AMTools.FormatNumberWithSeparator(incident.cost);
        else
            IncidentCostLabelNormalMode.text = "- " + AMTools.FormatNumberWithSeparator(incident.cost) + "$";
        // Runs after the sprite name is chosen so the widget takes the size of the newly selected
        // sprite.
        IncidentLevelSprite.MakePixelPerfect();

        AircraftModelNameLabel.text = incident.flight.aircraft.model.name;
        AircraftNameLabel.text = incident.flight.aircraft.name;
        // With the "##.00" format, leading digits are optional, so 5.5 shows as "5.50%" and 0.25
        // as ".25%".
        WearRateLabel.text = incident.flight.aircraft.wear.ToString("##.00") + "%";
        IncidentDescriptionLabel.text = incident.incidentModel.label;
        IncidentCostLabel.text = LocalizationManager.GetTranslation("Prefab/ListeLigne/IncidentEntry/Cost").Replace("#COST#", AMTools.FormatNumberWithSeparator(incident.cost));

        // Clearing first keeps repeated Set calls from adding OpenAircraft more than once.
        AircraftButton.onClick.Clear();

        // The aircraft button is enabled only while the aircraft has not been sold.
        AircraftButtonToggler.Enable(incident.flight.aircraft.isSold == false);

        EventDelegate.Add(AircraftButton.onClick, OpenAircraft);
        LoadAircraftTexture(incident.flight.aircraft.skins.image);
        LoadIllustrationTexture(incident.incidentModel.category.picture);
    }

    public void OpenDetail()
    {
        if(!detailOpened)
        {
            DetailMode.SetActive(true);
            NormalMode.SetActive(false);
            detailOpened = true;
        }
        else
        {
            DetailMode.SetActive(false);
            NormalMode.SetActive(true);
            detailOpened = false;
        }
    }

    public void OpenAircraft()
    {
        Hashtable tempHash = new Hashtable();
        // The popup receives the aircraft id under the "intid" key.
        tempHash.Add("intid", m_incident.flight.aircraft.id);
        PopupOpener.HashOpenAircraftDetails(tempHash, false, false, true, true);
    }

    public void LoadAircraftTexture(string url)
    {
        string UnescapedURL = url;
        UnescapedURL = WWW.UnEscapeURL(UnescapedURL);
        string[] splitted = UnescapedURL.Split('/');
        // The cache name joins the last two path segments with "-"; for example,
        // ".../a320/blue.png?v=2" becomes "a320-blue.png?v=2". The URL needs at least one '/' so
        // that two segments exist.
        UnescapedURL = splitted[splitted.Length - 2] + "-" + splitted[splitted.Length - 1];
        string[] filterParameters = UnescapedURL.Split('?');
        // The query string is dropped, and ".png" is appended unless "png" already appears
        // somewhere in the remaining name.
        if (filterParameters[0].Contains("png"))
            UnescapedURL = filterParameters[0];
        else
            UnescapedURL = filterParameters[0] + ".png";

        // The name is stored so CheckForAircraftTexture can recognise its own texture among all
        // cache announcements.
        aircraftPictureName = UnescapedURL;
        Texture2D texture = null;
        if (CacheHandler.IsItemExisting(UnescapedURL, out texture))
        {
            AircraftTexture.mainTexture = texture;
        }
        else
        {
            CacheHandler.OnTextureCached += CheckForAircraftTexture;
            CacheHandler.AddToCache(url, UnescapedURL, false, true);
        }
    }

    /// <summary>
    /// Acts only on the awaited name, then unsubscribes so later cache events are ignored.
    /// </summary>
    void CheckForAircraftTexture(string name, Texture2D texture)
    {
        if (name == aircraftPictureName)
        {
            AircraftTexture.mainTexture = texture;
            CacheHandler.OnTextureCached -= CheckForAircraftTexture;
        }
    }

    public void LoadIllustrationTexture(string url)
    {
        string UnescapedURL = url;
        UnescapedURL = WWW.UnEscapeURL(UnescapedURL);
        string[] splitted = UnescapedURL.Split('/');
        // Uses the same name derivation as LoadAircraftTexture; for example, ".../cat/fire?x=1"
        // becomes "cat-fire.png".
        UnescapedURL = splitted[splitted.Length - 2] + "-" + splitted[splitted.Length - 1];
        string[] filterParameters = UnescapedURL.Split('?');
        if (filterParameters[0].Contains("png"))
            UnescapedURL = filterParameters[0];
        else
            UnescapedURL = filterParameters[0] + ".png";

        illustrationPictureName = UnescapedURL;
        Texture2D texture = null;
        if (CacheHandler.IsItemExisting(UnescapedURL, out texture))
        {
            // The same texture is applied to every illustration slot, both in the normal and in
            // the detail layout.
            foreach (UITexture g in IllustrationUITextures)
                g.mainTexture = texture;
        }
        else
        {
            CacheHandler.OnTextureCached += CheckForIllustrationTexture;
            CacheHandler.AddToCache(url, UnescapedURL, false, true);
        }
    }

    void CheckForIllustrationTexture(string name, Texture2D texture)
    {
        if (name == illustrationPictureName)
        {
            foreach (UITexture g in IllustrationUITextures)
                g.mainTexture = texture;

            CacheHandler.OnTextureCached -= CheckForIllustrationTexture;
        }
    }
}
