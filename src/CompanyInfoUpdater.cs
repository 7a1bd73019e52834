/*
 * Shows a company profile popup. It requests an airline's data, fills the labels, star icons and
 * stat bars, builds paged tables of plane thumbnails with matching page pills, and draws the
 * airline's routes on a small and an enlarged world map. Init or InitWithParams start the shared
 * loader, subscribe OnRequestFinished and OnSpringFinished, and send the request.
 * OnRequestFinished clears old content, runs PopulateStrings, PopulateBars and PopulatePlanes,
 * then starts LoadFlights, which ends the loader once the route lines exist. Spring, press and
 * enlarge/close callbacks keep the pills and the visible pair of route lines in step, and Close
 * unsubscribes and destroys the generated objects.
 */
using I2.Loc;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;
using GameAnalyticsSDK;
using APIJSON.AIRLINE;
using Vectrosity;

public class CompanyInfoUpdater : AMPopup
{
    GameObject popupPrefab;

    [SerializeField]
    TextureDownscale logoToDownscale;

    [SerializeField]
    Material lineMaterial;
    /// <summary>
    /// Route lines drawn on the small map. vectorLine2 is only set when the point list reaches
    /// 30000 points and is split in two.
    /// </summary>
    VectorLine vectorLine;
    VectorLine vectorLine2;

    /// <summary>
    /// Same pair for the enlarged map. It is built from its own, finer point list and is hidden
    /// until OpenBigEarth.
    /// </summary>
    VectorLine bigVectorLine;
    VectorLine bigVectorLine2;

    [SerializeField]
    UILabel companyName;
    [SerializeField]
    GameObject panelLoading;

    [SerializeField]
    UISprite[] starsSprite;

    [SerializeField]
    UILabel rankLabel;
    [SerializeField]
    UILabel dirloLabel;
    [SerializeField]
    UILabel secretaireLabel;
    [SerializeField]
    UILabel descriptionLabel;
    [SerializeField]
    UILabel allianceLabel;
    [SerializeField]
    UILabel allianceRankLabel;

    [SerializeField]
    UILabel hubsLabel;
    [SerializeField]
    UILabel lignesLabel;
    [SerializeField]
    UILabel planesLabel;
    [SerializeField]
    UILabel dateLabel;
    [SerializeField]
    UILabel soldeLabel;
    [SerializeField]
    UILabel valLabel;
    [SerializeField]
    GameObject passagers;
    [SerializeField]
    GameObject cargo;

    [SerializeField]
    UIGrid grid;

    [SerializeField]
    GameObject tablePlanePrefab;
    [SerializeField]
    GameObject planePrefab;
    [SerializeField]
    GameObject page1;
    [SerializeField]
    GameObject page3;
    [SerializeField]
    GameObject pills;
    [SerializeField]
    GameObject pillPrefab;

    /// <summary>
    /// Objects built at runtime by PopulatePlanes and PopulatePills and destroyed by the UnPopulate
    /// methods. bonusPages[0] is always the scene's page3 itself, and later entries are clones of
    /// it.
    /// </summary>
    List<GameObject> tables;
    List<GameObject> bonusPages;
    List<GameObject> planes;
    List<GameObject> pillList;

    [SerializeField]
    GameObject contactButton;
    [SerializeField]
    GameObject enlargeButton;
    [SerializeField]
    GameObject earthMap;
    [SerializeField]
    GameObject bigEarthMap;
    [SerializeField]
    GameObject bigEarthParent;
    [SerializeField]
    GameObject closeBigEarthButton;
    [SerializeField]
    GameObject rankingButton;

    /// <summary>
    /// Pill currently drawn filled. Its name is the number of the centered page, so "1" matches
    /// "Page1".
    /// </summary>
    GameObject actualPill;

    UICenterOnChild springPanel;
    GameObject centeredObject;

    bool loading;

    /// <summary>
    /// Per-route data for both maps, rebuilt by LoadFlights. A non-empty lines list tells
    /// LoadFlights that lines from an earlier response must be destroyed first.
    /// </summary>
    private List<Line> lines = new List<Line>();
    private List<FlyPath> listLineRenderer = new List<FlyPath>();

    private List<Line> bigLines = new List<Line>();
    private List<FlyPath> bigListLineRenderer = new List<FlyPath>();

    Texture defaultLogo;

    /// <summary>
    /// Set when the CompanyInfosPlanes event has been sent. OnSpringFinished and Close clear it.
    /// </summary>
    bool planeEventAlreadySended;

    public int numberStars;

    /// <summary>
    /// Sprite name of the first star, captured on the first PopulateStrings. It is used to reset
    /// stars that an earlier load switched to silver or gold.
    /// </summary>
    string defaultStarSprite;

    public static CompanyInfoUpdater instance;

    /// <summary>
    /// Static handle assigned in Start, so the most recently started instance wins.
    /// </summary>
    void Start()
    {
        instance = this;
    }

    void OnDestroy()
    {
        LocalizationManager.OnLocalizeEvent -= this.LocalizeEvent;
    }

    /// <summary>
    /// One-time wiring: the press listener on page1, the cached UICenterOnChild that Init and Close
    /// rely on, the close button, and the localization callback that OnDestroy removes. Each call
    /// adds these handlers again, so a second call would make them fire twice.
    /// </summary>
    public override void SetParameters()
    {
        base.SetParameters();

        page1.GetComponent<UIEventListener>().onPress += new UIEventListener.BoolDelegate(OnPress);
        springPanel = grid.GetComponent<UICenterOnChild>();
        EventDelegate.Add(transform.Find("Close").GetComponent<UIEventTrigger>().onClick, delegate()
        {
            AMPopupManager.ClosePopup();
        });
        LocalizationManager.OnLocalizeEvent += new LocalizationManager.OnLocalizeCallback(LocalizeEvent);

    }

    /// <summary>
    /// Called when page1 is pressed or released. On press it may collapse the description and it
    /// hides the small-map lines while the user drags. OnSpringFinished shows them again once Page1
    /// is re-centered.
    /// </summary>
    void OnPress(GameObject go, bool state)
    {
        try
        {
            // The tween only plays forward when the press happens on Page1 while the description
            // panel is still visible (alpha above 0).
            if (state && centeredObject.name == "Page1" && descriptionLabel.transform.parent.GetComponent<UIPanel>().alpha > 0)
            {
                descriptionLabel.transform.parent.GetComponent<UITweener>().PlayForward();
            }
            if (vectorLine != null)
            {
                vectorLine.vectorObject.SetActive(false);
                if (vectorLine2 != null)
                {
                    vectorLine2.vectorObject.SetActive(false); 
                }
            }
        }
        catch (System.NullReferenceException e)
        {
            GameAnalytics.NewErrorEvent(GAErrorSeverity.Debug, "CenteredObject:" + centeredObject + " DescriptionLabel:" + descriptionLabel);
        }
    }

    /// <summary>
    /// Runs when the scroll spring settles on a page. It records the centered page, moves the
    /// filled pill to it, sends analytics events, and re-enables the small-map lines when Page1 is
    /// centered.
    /// </summary>
    void OnSpringFinished()
    {
        Debug.Log("Spring Finished");
        centeredObject = springPanel.centeredObject;
        if (actualPill == null)
        {
            actualPill = pills.transform.FindChild("1").gameObject;//"1" is the first pill ("Pastille de Base")
        }
        // Only acts when the centered page differs from the page of the currently filled pill.
        if (centeredObject != springPanel.transform.FindChild("Page" + actualPill.name).gameObject)
        {
            // Page names are "Page" followed by a number, so "Page4" yields 4, which is also the
            // name of its pill under pills.
            int newPill = int.Parse(centeredObject.name.Substring("Page".Length));
            // Trace: reaching Page3 with the flag clear sends the event and sets the flag. The
            // next page change of any kind takes the else branch and clears the flag without
            // sending, so a later move onto page 3 or above sends the event again.
            if (newPill >= 3 && !planeEventAlreadySended)
            {
                planeEventAlreadySended = true;
                AM.SendEvent("CompanyInfosPlanes");
            }
            else if(planeEventAlreadySended)
            {
                planeEventAlreadySended = false; 
            }
            // Empty the old pill before filling the new one, so exactly one pill is drawn full.
            actualPill.GetComponent<UISprite>().spriteName = "pastille_vide";
            pills.transform.FindChild(newPill.ToString()).GetComponent<UISprite>().spriteName = "pastille_pleine";
            actualPill = pills.transform.FindChild(newPill.ToString()).gameObject;
        }

        if (centeredObject.name == "Page1")
        {
            AM.SendEvent("CompanyInfosMainPage");
            if (vectorLine != null)
            {
                vectorLine.vectorObject.SetActive(true);
                if (vectorLine2 != null)
                {
                    vectorLine2.vectorObject.SetActive(true); 
                }
            }
        }
    }

    /// <summary>
    /// Undoes what Init and InitWithParams subscribed, destroys generated pills, planes and tables,
    /// and empties the cache pool. The route lines stay until the next LoadFlights destroys them.
    /// </summary>
    public override void Close()
    {
        planeEventAlreadySended = false;
        API_AM_Info.loggingOut = false;
        springPanel.onFinished -= new SpringPanel.OnFinished(OnSpringFinished);
        AM.API.User.OnBadConnection -= new API_AM_USER.OnBadConnectionHandler(HandleOnBadConnection);
        UnPopulatePills();
        UnPopulatePlanes();

        CacheHandler.CleanPool();
        defaultLogo = null;
    }

    /// <summary>
    /// Opens the popup on the player's own company, using the stored player id.
    /// </summary>
    public override void Init()
    {
        base.Init();

        // The loader is ended by LoadFlights after the route lines are drawn, not by
        // OnRequestFinished.
        MainRouter.ComplexLoader.StartLoading();

        // Clears content left from a previous opening before the new response arrives.
        UnPopulatePlanes();
        UnPopulatePills();

        BugHandler.SetCurrentPosition("Profil de la compagnie");

        AM.SendEvent("OpenCompanyInfos");

        // Subscribed on every opening. OnRequestFinished removes itself after its first response,
        // so each request is handled once.
        AM.API.Airline.OnAirlineInfoRequestFinished += new API_AM_AIRLINE.OnAirlineInfoRequestFinishedHandler(OnRequestFinished);
        springPanel.onFinished += new SpringPanel.OnFinished(OnSpringFinished);
        loading = true;
        AM.API.Airline.RequestAirlineInfos(API_AM_Info._id_player);
        // Scroll back to the first page. Its spring callback then updates the pill and
        // centeredObject.
        springPanel.CenterOn(page1.transform);

        contactButton.SetActive(false);
        rankingButton.SetActive(true);

        EventDelegate.Add(rankingButton.GetComponent<UIEventTrigger>().onClick, delegate
        {
            AMPopupManager.instance.OpenPopup("Ranking");
        });

        EventDelegate.Add(enlargeButton.GetComponent<UIEventTrigger>().onClick, OpenBigEarth);
        EventDelegate.Add(closeBigEarthButton.GetComponent<UIEventTrigger>().onClick, CloseBigEarth);

        AM.API.User.OnBadConnection += new API_AM_USER.OnBadConnectionHandler(HandleOnBadConnection);
    }
    /// <summary>
    /// Holds the running UpdateSpriteAfterLocalize, so LocalizeEvent can stop it before starting
    /// another.
    /// </summary>
    IEnumerator coroutine;
    /// <summary>
    /// Opens the popup on any company. hash must hold that company's id under "id" as a boxed int;
    /// any other boxed type makes the cast throw InvalidCastException.
    /// </summary>
    public override void InitWithParams(Hashtable hash)
    {
        base.InitWithParams(hash);

        MainRouter.ComplexLoader.StartLoading();

        UnPopulatePlanes();
        UnPopulatePills();

        BugHandler.SetCurrentPosition("Profil de la compagnie");

        AM.SendEvent("OpenCompanyInfos");

        AM.API.Airline.OnAirlineInfoRequestFinished += new API_AM_AIRLINE.OnAirlineInfoRequestFinishedHandler(OnRequestFinished);
        springPanel.onFinished += new SpringPanel.OnFinished(OnSpringFinished);
        loading = true;
        AM.API.Airline.RequestAirlineInfos((int)hash["id"]);
        springPanel.CenterOn(page1.transform);

        // Cleared first so the contact button opens mail to this company only, not also to
        // companies from earlier openings.
        contactButton.GetComponent<UIEventTrigger>().onClick.Clear();
        EventDelegate.Add(contactButton.GetComponent<UIEventTrigger>().onClick, delegate
        {
            GoToMessage((int)hash["id"]);
        });
        EventDelegate.Add(enlargeButton.GetComponent<UIEventTrigger>().onClick, OpenBigEarth);
        EventDelegate.Add(closeBigEarthButton.GetComponent<UIEventTrigger>().onClick, CloseBigEarth);

        // Viewing one's own company shows the ranking button and hides contact. For anyone else it
        // is the reverse.
        if (API_AM_Info._id_player == (int)hash["id"])
        {
            rankingButton.SetActive(true);
            contactButton.SetActive(false);

            rankingButton.GetComponent<UIEventTrigger>().onClick.Clear();
            EventDelegate.Add(rankingButton.GetComponent<UIEventTrigger>().onClick, delegate
            {
                AMPopupManager.instance.OpenPopup("Ranking");
            });
        }
        else
        {
            rankingButton.SetActive(false);
            contactButton.SetActive(true);
        }

        AM.API.User.OnBadConnection += new API_AM_USER.OnBadConnectionHandler(HandleOnBadConnection);
    }

    /// <summary>
    /// Opens the Mail popup in write mode addressed to the given company. ceoName and
    /// fullCompanyName come from PopulateStrings, so before the response arrives they still hold
    /// the previous company's values or null.
    /// </summary>
    private void GoToMessage(int id)
    {
        Hashtable hash = new Hashtable();
        hash.Add("chosenCategory", "WriteMail");
        hash.Add("id", id);
        hash.Add("ceoName", ceoName);

        hash.Add("companyName", fullCompanyName);

        AMPopupManager.instance.OpenPopupWithParams("Mail", hash);
    }

    /// <summary>
    /// Swaps to the enlarged map. The small lines are hidden and the big ones shown, because the
    /// line objects are not hidden with their map.
    /// </summary>
    private void OpenBigEarth()
    {
        if (vectorLine != null)
        {
            vectorLine.vectorObject.SetActive(false);
            if (vectorLine2 != null)
            {
                vectorLine2.vectorObject.SetActive(false); 
            }
        }
        if (bigVectorLine != null)
        {
            bigVectorLine.vectorObject.SetActive(true);
            if (bigVectorLine2 != null)
            {
                bigVectorLine2.vectorObject.SetActive(true); 
            }
        }
        bigEarthParent.SetActive(true);
        bigEarthParent.GetComponent<TweenAlpha>().PlayForward();
        // Reset first so the scale tween replays from its start on every opening, not only the
        // first.
        bigEarthMap.transform.parent.GetComponent<TweenScale>().ResetToBeginning();
        bigEarthMap.transform.parent.GetComponent<TweenScale>().PlayForward();
    }

    private void CloseBigEarth()
    {
        StartCoroutine(CloseBigEarthRoutine());
    }

    /// <summary>
    /// Fades the enlarged map out and hides its lines at once. It then waits the fade's duration
    /// before restoring the small lines and deactivating the parent, so the small lines do not
    /// appear while the big map is still visible.
    /// </summary>
    private IEnumerator CloseBigEarthRoutine()
    {
        bigEarthParent.GetComponent<TweenAlpha>().PlayReverse();
        if (bigVectorLine != null)
        {
            bigVectorLine.vectorObject.SetActive(false);

            if (bigVectorLine2 != null)
                bigVectorLine2.vectorObject.SetActive(false);
        }
        yield return new WaitForSeconds(bigEarthParent.GetComponent<TweenAlpha>().duration);
        if (vectorLine != null)
        {
            vectorLine.vectorObject.SetActive(true);

            if (vectorLine2 != null)
                vectorLine2.vectorObject.SetActive(true);
        }
        bigEarthParent.SetActive(false);
    }

    /// <summary>
    /// Opens the shared error screen tagged with the CompanyInfos request whenever the user API
    /// reports a bad connection while the popup is open.
    /// </summary>
    void HandleOnBadConnection()
    {
        Hashtable hash = new Hashtable();
        hash.Add("Request", "CompanyInfos");
        MainRouter.ErrorHandler.OpenError(hash);
    }

    /// <summary>
    /// Handles the airline response. It clears old content, fills texts, bars and plane pages
    /// synchronously, then starts route drawing, which continues over several frames.
    /// </summary>
    void OnRequestFinished(APIJSON.AIRLINE.Airline parsed)
    {
        //Deactivate all plane elements

        UnPopulatePills();
        UnPopulatePlanes();

        PopulateStrings(parsed);
        PopulateBars(parsed);

        PopulatePlanes(parsed);
        StartCoroutine(LoadFlights(parsed));

        loading = false;

        // Unsubscribing here limits each Init to one handled response.
        AM.API.Airline.OnAirlineInfoRequestFinished -= new API_AM_AIRLINE.OnAirlineInfoRequestFinishedHandler(OnRequestFinished);

    }

    /// <summary>
    /// Destroys cloned pages, plane thumbnails and tables, then empties the lists. DestroyImmediate
    /// removes them now, so a following grid reposition does not count them.
    /// </summary>
    void UnPopulatePlanes()
    {
        if (bonusPages != null)
        {
            // Starts at 1 because bonusPages[0] is the scene's own page3, which must survive to be
            // cloned again.
            for (int i = 1; i < bonusPages.Count; i++)
            {
                DestroyImmediate(bonusPages[i]);
            }
            bonusPages.Clear();
        }
        if (planes != null)
        {
            for (int i = 0; i < planes.Count; i++)
            {
                if (planes[i] != null)
                    DestroyImmediate(planes[i]);
            }
            planes.Clear();
        }
        if (tables != null)
        {
            for (int i = 0; i < tables.Count; i++)
            {
                if (tables[i] != null)
                    DestroyImmediate(tables[i]);
            }
            tables.Clear();
        }
    }

    /// <summary>
    /// Destroys the cloned pills. The i &lt; Count test keeps the final pass of the loop from
    /// indexing past the list.
    /// </summary>
    void UnPopulatePills()
    {
        if (pillList != null)
        {
            for (int i = 0; i <= pillList.Count; i++)
            {
                if (i < pillList.Count && pillList[i] != null)
                {
                    DestroyImmediate(pillList[i]);
                }
            }
            pillList.Clear();
        }
    }

    /// <summary>
    /// Adds one pill per extra plane page beyond page3. Each clone is named by its page number and
    /// anchored to the previous pill. Example: pageNeeded 3 creates pills "4" (anchored to "3") and
    /// "5" (anchored to "4").
    /// </summary>
    void PopulatePills(int pageNeeded)
    {
        pillList = new List<GameObject>();
        for (int i = 1; i < pageNeeded; i++)
        {
            GameObject pillObj = Instantiate(pillPrefab);
            pillObj.transform.parent = pills.transform;
            pillObj.name = (3 + i).ToString();
            pillObj.transform.localScale = new Vector3(1, 1, 1);
            pillObj.GetComponent<UIAnchor>().container = pills.transform.FindChild((2 + i).ToString()).gameObject;
            pillList.Add(pillObj);
        }

        // Pill-row offset. With 0 or 1 plane pages it is (-16, 40). Otherwise x is -(13 + 10 ×
        // (pageNeeded − 1)), so 2 pages gives -23 and 3 pages gives -33.
        if (pageNeeded + 2 <= 3)
        {
            pills.GetComponent<UIAnchor>().pixelOffset = new Vector2(-16, 40);


        }
        else
        {
            pills.GetComponent<UIAnchor>().pixelOffset = new Vector2(-(13 + 8 * (pageNeeded + 2 - 3) + 2 * (pageNeeded + 2 - 3)), 40);
            
        }
        // HD layouts double the pixel offset, so 2 pages gives (-46, 80).
        if (AMTools.isHD)
        {
            pills.GetComponent<UIAnchor>().pixelOffset *= 2;
        }
        pills.GetComponent<UIAnchor>().enabled = true;
    }

    /// <summary>
    /// Lays out the fleet at 4 planes per table and 3 tables per page, so 12 planes per page.
    /// Example: 14 planes gives ceil(14/4) = 4 tables and ceil(4/3) = 2 pages. Tables 0–2 go on
    /// page3 and table 3 on a clone named Page4; planes 0–11 fill tables 0–2 and planes 12–13 go in
    /// table 3.
    /// </summary>
    void PopulatePlanes(APIJSON.AIRLINE.Airline node)
    {
        //Recovering number needed of table, then Tabling for plane deployement

        int numberPlanes = node.profile.fleet.profile.Length;
        int numberTables = Mathf.CeilToInt((float)numberPlanes / 4f);
        int numberPages = Mathf.CeilToInt((float)numberTables / 3f);
        PopulatePills(numberPages);//Population of the pills

        bonusPages = new List<GameObject>();
        bonusPages.Add(page3);

        // page3 already counts as one page, so only numberPages − 1 clones are made. Clones are
        // named from Page4 on, matching the pill names.
        for (int j = 0; j < numberPages - 1; j++)
        {
            GameObject newPage = Instantiate(page3);
            // The WidgetHD component is removed from each clone, and in HD the clone's copied
            // width and height are halved.
            DestroyImmediate(newPage.GetComponent<WidgetHD>());
            if (AMTools.isHD)
            {
                newPage.GetComponent<UIWidget>().width /= 2;
                newPage.GetComponent<UIWidget>().height /= 2;
            }
            newPage.name = "Page" + (4 + j);
            newPage.transform.parent = page3.transform.parent;
            newPage.transform.localScale = new Vector3(1, 1, 1);
            bonusPages.Add(newPage);
        }

        Debug.Log(numberTables + " tables needed");

        tables = new List<GameObject>();

        int pageNumber = -1;
        int tablesPerPage = 0;

        // Every third table starts a new page and resets the slot counter. bonusPages[pageNumber]
        // exists because numberPages was computed from the same division by 3.
        for (int i = 0; i < numberTables; i++)
        {
            if (i % 3 == 0)
            {
                pageNumber++;
                tablesPerPage = 0;
            }
            GameObject newTable = Instantiate(tablePlanePrefab);
            newTable.transform.parent = bonusPages[pageNumber].transform;
            newTable.transform.localScale = new Vector3(1, 1, 1);
            newTable.GetComponent<UIAnchor>().container = bonusPages[pageNumber];
            // Slots 0, 1 and 2 on a page get vertical relative offsets of 0.3, 0.1 and -0.1.
            newTable.GetComponent<UIAnchor>().relativeOffset = new Vector2(0f, 0.3f + (float)tablesPerPage * -0.2f);
            tables.Add(newTable);
            tablesPerPage++;
        }

        int tableNumber = -1;

        planes = new List<GameObject>();

        // Every fourth plane moves to the next table, mirroring the division by 4 used for
        // numberTables.
        for (int i = 0; i < numberPlanes; i++)
        {
            if (i % 4 == 0)
            {
                tableNumber++;
            }
            GameObject newPlane = Instantiate(planePrefab);
            newPlane.transform.parent = tables[tableNumber].transform;
            newPlane.transform.localScale = new Vector3(1, 1, 1);
            // The HD thumbnail size is exactly double the standard 166×50.
            if (AMTools.isHD)
            {
                newPlane.GetComponent<UITexture>().width = 332;
                newPlane.GetComponent<UITexture>().height = 100;
            }
            else
            {
                newPlane.GetComponent<UITexture>().width = 166;
                newPlane.GetComponent<UITexture>().height = 50;
            }
            // The fourth argument combines model and fleet entry id, for example model "A320" with
            // id 7 gives "A320-7".
            newPlane.GetComponent<PlaneTextureHandler>().LoadTexture(node.profile.fleet.profile[i].aircraft.model, node.profile.fleet.profile[i].aircraft.category.ToString(), node.profile.fleet.profile[i].filePath, node.profile.fleet.profile[i].aircraft.model + "-" + node.profile.fleet.profile[i].id, node.profile.fleet.profile[i].aircraft.count);
            planes.Add(newPlane);
        }

        // Tables are repositioned after all planes are parented, and then the page grid, so the
        // layout uses the final children.
        for (int i = 0; i < tables.Count; i++)
        {
            tables[i].GetComponent<UITable>().Reposition();
        }
        grid.Reposition();
    }

    /// <summary>
    /// Feeds each passenger and cargo stat value to the bar at the same child index. Each container
    /// needs at least as many children as GetValues returns.
    /// </summary>
    void PopulateBars(APIJSON.AIRLINE.Airline node)
    {
        APIJSON.AIRLINE.PassengerStats stats = node.profile.passengerStats;
        int[] values = stats.GetValues();

        for (int i = 0; i < values.Length; i++)
        {
            passagers.transform.GetChild(i).GetComponent<BarProperties>().ProcessBar(values[i]);
        }

        APIJSON.AIRLINE.CargoStats cstats = node.profile.cargoStats;
        int[] cvalues = cstats.GetValues();

        for (int i = 0; i < cvalues.Length; i++)
        {
            cargo.transform.GetChild(i).GetComponent<BarProperties>().ProcessBar(cvalues[i]);

        }
    }

    /// <summary>
    /// Filled by PopulateStrings and reused by GoToMessage.
    /// </summary>
    string ceoName;
    string fullCompanyName;
    string logoName;

    /// <summary>
    /// Fills the page-1 texts and stars from the profile. Each numeric row's filler sprite is sized
    /// to the gap left by its labels.
    /// </summary>
    void PopulateStrings(APIJSON.AIRLINE.Airline node)
    {
        fullCompanyName = node.profile.name;

        // Company name shown in upper case with a trailing " /". The unmodified name is kept in
        // fullCompanyName for mail.
        companyName.text = node.profile.name + " /";
        companyName.text = companyName.text.ToUpper();
        numberStars = node.profile.stars;

        // Captured only once, before any star is recolored, so it stays the base sprite across
        // reloads.
        if (defaultStarSprite == null && starsSprite.Length > 0)
        {
            defaultStarSprite = starsSprite[0].spriteName;
        }
        // Every star is reset and hidden first, so a company with fewer stars than the previous
        // one shows no leftovers.
        for (int i = 0; i < starsSprite.Length; i++)
        {
            starsSprite[i].spriteName = defaultStarSprite;
            starsSprite[i].gameObject.SetActive(false);
        }

        // Trace: 4 stars shows 4 base stars, 8 shows 3 silver, 12 shows 2 gold. A count above 15
        // matches no branch and leaves all stars hidden.
        if (numberStars <= 5)
        {
            for (int i = 0; i < numberStars; i++)
            {
                Debug.Log("Browsing star:" + starsSprite[i].gameObject);
                starsSprite[i].gameObject.SetActive(true);
            }
        }
        else if (numberStars > 5 && numberStars <= 10)
        {
            for (int i = 0; i < numberStars - 5; i++)
            {
                starsSprite[i].spriteName = API_AM_Info.SILVER_STAR;
                starsSprite[i].gameObject.SetActive(true);
            }
        }
        else if (numberStars > 10 && numberStars <= 15)
        {
            for (int i = 0; i < numberStars - 10; i++)
            {
                starsSprite[i].spriteName = API_AM_Info.GOLD_STAR;
                starsSprite[i].gameObject.SetActive(true);
            }
        }

        // A rank of 0 is shown as "-". Ranks 1–3 get their own localized suffix, and any other
        // rank gets the generic one.
        if (node.profile.rank == 0)
        {
            rankLabel.text = ScriptLocalization.Get("Popup/PopupCompagnie/Scroller/Page1/RankTitle").Replace("#RANK", "-");
        }
        else
        {
            rankLabel.text = ScriptLocalization.Get("Popup/PopupCompagnie/Scroller/Page1/RankTitle").Replace("#RANK",AMTools.FormatNumberWithSpace(node.profile.rank));
            if (node.profile.rank == 1)
            {
                rankLabel.text += " " + ScriptLocalization.Get("Number/ValuePremier");
            }
            else if (node.profile.rank == 2)
            {
                rankLabel.text += " " + ScriptLocalization.Get("Number/ValueDeuxieme");
            }
            else if (node.profile.rank == 3)
            {
                rankLabel.text += " " + ScriptLocalization.Get("Number/ValueTroisieme");
            }
            else
            {
                rankLabel.text += " " + ScriptLocalization.Get("Number/ValueGlobalRank");
            } 
        }
        if (node.profile.alliance.rank == 0)
        {
            allianceRankLabel.text = ScriptLocalization.Get("Popup/PopupCompagnie/Scroller/Page1/RankAllianceTitle").Replace("#RANK", "-");
        }
        else
        {
            allianceRankLabel.text = ScriptLocalization.Get("Popup/PopupCompagnie/Scroller/Page1/RankAllianceTitle").Replace("#RANK", AMTools.FormatNumberWithSpace(node.profile.alliance.rank));
            if (node.profile.alliance.rank == 1)
            {
                allianceRankLabel.text += " " + ScriptLocalization.Get("Number/ValuePremier");
            }
            else if (node.profile.alliance.rank == 2)
            {
                allianceRankLabel.text += " " + ScriptLocalization.Get("Number/ValueDeuxieme");
            }
            else if (node.profile.alliance.rank == 3)
            {
                allianceRankLabel.text += " " + ScriptLocalization.Get("Number/ValueTroisieme");
            }
            else if (node.profile.alliance.rank != 0)
            {
                allianceRankLabel.text += " " + ScriptLocalization.Get("Number/ValueGlobalRank");
            }
        }

        ceoName = node.profile.pseudo;

        dirloLabel.text = ScriptLocalization.Get("Popup/PopupCompagnie/Scroller/Page1/DirloTitle").Replace("#NAME", node.profile.pseudo);

        // An empty alliance name shows a fixed, unlocalized "Alliance : -" instead of the
        // localized title.
        if (node.profile.alliance.name == string.Empty)
        {
            allianceLabel.text = "Alliance : -";
        }
        else
        {
            allianceLabel.text = ScriptLocalization.Get("Popup/PopupCompagnie/Scroller/Page1/AllianceTitle").Replace("#NAME",node.profile.alliance.name);
        }

        // Sprite width is the label's local x minus the parent label's width minus this label's
        // width. Example: x 300, parent 120, label 60 gives 120.
        hubsLabel.text = AMTools.FormatNumberWithSpace(node.profile.network.hub.count);
        UISprite hubSprite = hubsLabel.transform.parent.GetComponentInChildren<UISprite>();
        hubSprite.width = (int)(hubsLabel.transform.localPosition.x - hubsLabel.parent.GetComponent<UILabel>().width - hubsLabel.width);

        lignesLabel.text = AMTools.FormatNumberWithSpace(node.profile.network.line.count);
        UISprite ligneSprite = lignesLabel.transform.parent.GetComponentInChildren<UISprite>();
        ligneSprite.width = (int)(lignesLabel.transform.localPosition.x - lignesLabel.parent.GetComponent<UILabel>().width - lignesLabel.width);


        soldeLabel.text = AMTools.FormatNumberWithSpace(node.profile.money) + " $";
        UISprite soldeSprite = soldeLabel.transform.parent.GetComponentInChildren<UISprite>();
        soldeSprite.width = (int)(soldeLabel.transform.localPosition.x - soldeLabel.parent.GetComponent<UILabel>().width - soldeLabel.width);

        valLabel.text = AMTools.FormatNumberWithSpace(node.profile.valorization) + " $";
        UISprite valSprite = valLabel.transform.parent.GetComponentInChildren<UISprite>();
        valSprite.width = (int)(valLabel.transform.localPosition.x - valLabel.parent.GetComponent<UILabel>().width - valLabel.width);

        planesLabel.text = AMTools.FormatNumberWithSpace(node.profile.fleet.count);
        UISprite planeSprite = planesLabel.transform.parent.GetComponentInChildren<UISprite>();
        planeSprite.width = (int)(planesLabel.transform.localPosition.x - planesLabel.parent.GetComponent<UILabel>().width - planesLabel.width);

    }

    /// <summary>
    /// Re-sizes the filler sprites after a language change alters label widths. Any previous run is
    /// stopped first, so only one runs at a time.
    /// </summary>
    void LocalizeEvent()
    {
        if (coroutine != null)
        {
            StopCoroutine(coroutine);
        }
        coroutine = UpdateSpriteAfterLocalize();
        StartCoroutine(coroutine);
    }

    /// <summary>
    /// All resizing happens before the single yield, so it completes within the StartCoroutine call
    /// itself. It uses the same width formula as PopulateStrings, applied to the rank and director
    /// rows as well.
    /// </summary>
    IEnumerator UpdateSpriteAfterLocalize()
    {

        UISprite rankSprite = rankLabel.transform.parent.GetComponentInChildren<UISprite>();
        rankSprite.width = (int)(rankLabel.transform.localPosition.x - rankLabel.parent.GetComponent<UILabel>().width - rankLabel.width);

        UISprite dirloSprite = dirloLabel.transform.parent.GetComponentInChildren<UISprite>();
        dirloSprite.width = (int)(dirloLabel.transform.localPosition.x - dirloLabel.parent.GetComponent<UILabel>().width - dirloLabel.width);

        UISprite hubsSprite = hubsLabel.transform.parent.GetComponentInChildren<UISprite>();
        hubsSprite.width = (int)(hubsLabel.transform.localPosition.x - hubsLabel.parent.GetComponent<UILabel>().width - hubsLabel.width);

        UISprite lignesSprite = lignesLabel.transform.parent.GetComponentInChildren<UISprite>();
        lignesSprite.width = (int)(lignesLabel.transform.localPosition.x - lignesLabel.parent.GetComponent<UILabel>().width - lignesLabel.width);

        UISprite planesSprite = planesLabel.transform.parent.GetComponentInChildren<UISprite>();
        planesSprite.width = (int)(planesLabel.transform.localPosition.x - planesLabel.parent.GetComponent<UILabel>().width - planesLabel.width);

        UISprite soldeSprite = soldeLabel.transform.parent.GetComponentInChildren<UISprite>();
        soldeSprite.width = (int)(soldeLabel.transform.localPosition.x - soldeLabel.parent.GetComponent<UILabel>().width - soldeLabel.width);

        yield return null;
    }

    /// <summary>
    /// Builds route lines for both maps from the profile's lines. It first destroys lines from an
    /// earlier response, yields periodically while computing trajectories, and ends the loader
    /// started by Init.
    /// </summary>
    public IEnumerator LoadFlights(APIJSON.AIRLINE.Airline node)
    {
        // Any earlier call leaves the lists non-empty, so this is where old VectorLine objects are
        // destroyed before new ones replace the fields.
        if (lines.Count > 0)
        {
            lines.Clear();
            listLineRenderer.Clear();
            bigLines.Clear();
            bigListLineRenderer.Clear();
            VectorLine.Destroy(ref vectorLine);
            VectorLine.Destroy(ref vectorLine2);
            VectorLine.Destroy(ref bigVectorLine);
            VectorLine.Destroy(ref bigVectorLine2);
        }

        APIJSON.AIRLINE.Profile airline = node.profile;

        APIJSON.AIRLINE.Flights[] linesInfo = airline.lines;

        // Ratio of the planisphere width to each map texture's width. Example: a 2048-wide
        // planisphere on a 512-wide map gives coef 4, and precision 60/4 = 15.
        float coef = (float)FlightsInit.planisphereStatic.width / (float)earthMap.GetComponent<UITexture>().width;
        float bigCoef = (float)FlightsInit.planisphereStatic.width / (float)bigEarthMap.GetComponent<UITexture>().width;

        List<Vector3> listPoint = new List<Vector3>();
        List<Vector3> bigListPoint = new List<Vector3>();

        Debug.Log("Coef:" + coef);

        // The small map's point count per route shrinks as coef grows. The big map always uses 20.
        float precision = 60 / coef;
        float bigPrecision = 20f;

        for (int i = 0; i < linesInfo.Length; i++)
        {

            // Coordinates are parsed with the invariant culture, so "." is the decimal separator
            // whatever the device locale. An unparsable string throws and stops the coroutine
            // before EndLoading.
            float startLatitude = float.Parse(linesInfo[i].airports.start.latitude, CultureInfo.InvariantCulture);
            float startLongitude = float.Parse(linesInfo[i].airports.start.longitude, CultureInfo.InvariantCulture);
            float endLatitude = float.Parse(linesInfo[i].airports.end.latitude, CultureInfo.InvariantCulture);
            float endLongitude = float.Parse(linesInfo[i].airports.end.longitude, CultureInfo.InvariantCulture);


            string startingIATA = linesInfo[i].airports.start.iata;
            string endingIATA = linesInfo[i].airports.end.iata;

            Airport departure = new Airport(linesInfo[i].airports.start.id, new WorldCoordinate(startLatitude, startLongitude));
            departure.IATA = startingIATA;
            Airport arrival = new Airport(linesInfo[i].airports.end.id, new WorldCoordinate(endLatitude, endLongitude));
            arrival.IATA = endingIATA;

            FlyPath newFlyPath = new FlyPath();
            // The same list is passed in and returned, so the points of all routes accumulate into
            // one list per map.
            listPoint = newFlyPath.CalculateTrajectory(departure.coord, arrival.coord, (int)precision, listPoint);

            lines.Add(new Line(departure, arrival));
            listLineRenderer.Add(newFlyPath);
            

            newFlyPath = new FlyPath();
            bigListPoint = newFlyPath.CalculateTrajectory(departure.coord, arrival.coord, (int)bigPrecision, bigListPoint);

            bigLines.Add(new Line(departure, arrival));
            bigListLineRenderer.Add(newFlyPath);
            // Yields at i = 0, 10, 20 and so on, spreading trajectory work over frames for
            // airlines with many routes.
            if (i % 10 == 0)
            {
                yield return null;
            }
        }

        // The split decision for both maps rests on the small map's point count. With no points at
        // all neither branch runs, the line fields stay null, and the null checks elsewhere skip
        // them.
        if (listPoint.Count > 0 && listPoint.Count < 30000)
        {
            ComputeVectorLine(listPoint, coef, out vectorLine, earthMap);
            ComputeVectorLine(bigListPoint, bigCoef, out bigVectorLine, bigEarthMap);
        }
        else if (listPoint.Count >= 30000)
        {
            // At 30000 points or more, each map gets two VectorLine objects built from the first
            // and last 30000 points.
            ComputeSplitVectorLine(listPoint, coef, out vectorLine, earthMap,out vectorLine2);
            ComputeSplitVectorLine(bigListPoint, bigCoef, out bigVectorLine, bigEarthMap,out bigVectorLine2);
        }

        // Pairs with StartLoading in Init or InitWithParams.
        MainRouter.ComplexLoader.EndLoading();
    }

    /// <summary>
    /// Creates one VectorLine from the points, drawn as discrete segments (each consecutive pair of
    /// points is one segment) and parented under the given map.
    /// </summary>
    private void ComputeVectorLine(List<Vector3> listPoint, float coef, out VectorLine vectorLine, GameObject earthMap)
    {
        VectorLine newLine = new VectorLine("Flight", listPoint.ToArray(), Color.white, lineMaterial, AMTools.isHD ? 3200f : 1600f, LineType.Discrete);
        vectorLine = newLine; ;
        if (bigVectorLine == vectorLine)
        {
            newLine.vectorObject.SetActive(false);
        }
        newLine.Draw3D();
        // The line object is rendered in front of the map widget's render queue, so it is not
        // hidden behind the map texture.
        var renderQueueModifier = newLine.vectorObject.gameObject.AddComponent<RenderQueueModifier>();
        renderQueueModifier.widget = earthMap.GetComponent<UIWidget>();
        renderQueueModifier.mode = RenderQueueModifier.RenderQueueMode.InFront;
        newLine.vectorObject.transform.parent = earthMap.transform;
        newLine.vectorObject.gameObject.layer = this.gameObject.layer;
        // Placed at z -1 under the map and scaled by 1/coef; with coef 4 each unit of the line is
        // drawn at a quarter.
        newLine.vectorObject.transform.localPosition = new Vector3(0, 0, -1);
        newLine.vectorObject.transform.localScale = Vector3.one / coef;
    }

    /// <summary>
    /// Same setup as ComputeVectorLine, but for two lines. Example: 45000 points gives points1 =
    /// indices 0–29999 and points2 = indices 15000–44999, so the two lines share 15000 points.
    /// </summary>
    private void ComputeSplitVectorLine(List<Vector3> listPoint, float coef, out VectorLine vectorLine, GameObject earthMap, out VectorLine vectorLine2)
    {
        Vector3[] allPoints = listPoint.ToArray();
        Vector3[] points1 = allPoints.Take(30000).ToArray();
        Vector3[] points2 = allPoints.Skip(allPoints.Length - 30000).ToArray();

        VectorLine newLine = new VectorLine("Flight", points1, Color.white, lineMaterial, AMTools.isHD ? 3200f : 1600f, LineType.Discrete);
        vectorLine = newLine; ;
        if (bigVectorLine == vectorLine)
        {
            newLine.vectorObject.SetActive(false);
        }
        newLine.Draw3D();
        var renderQueueModifier = newLine.vectorObject.gameObject.AddComponent<RenderQueueModifier>();
        renderQueueModifier.widget = earthMap.GetComponent<UIWidget>();
        renderQueueModifier.mode = RenderQueueModifier.RenderQueueMode.InFront;
        newLine.vectorObject.transform.parent = earthMap.transform;
        newLine.vectorObject.gameObject.layer = this.gameObject.layer;
        newLine.vectorObject.transform.localPosition = new Vector3(0, 0, -1);
        newLine.vectorObject.transform.localScale = Vector3.one / coef;

        // The second line gets the same material, width, render-queue and transform setup as the
        // first, under the same map.
        VectorLine newLine2 = new VectorLine("Flight2", points2, Color.white, lineMaterial, AMTools.isHD ? 3200f : 1600f, LineType.Discrete);
        vectorLine2 = newLine2; ;
        if (bigVectorLine2 == vectorLine2)
        {
            vectorLine2.vectorObject.SetActive(false);
        }
        vectorLine2.Draw3D();
        var renderQueueModifier2 = newLine2.vectorObject.gameObject.AddComponent<RenderQueueModifier>();
        renderQueueModifier2.widget = earthMap.GetComponent<UIWidget>();
        renderQueueModifier2.mode = RenderQueueModifier.RenderQueueMode.InFront;
        vectorLine2.vectorObject.transform.parent = earthMap.transform;
        vectorLine2.vectorObject.gameObject.layer = this.gameObject.layer;
        vectorLine2.vectorObject.transform.localPosition = new Vector3(0, 0, -1);
        vectorLine2.vectorObject.transform.localScale = Vector3.one / coef;
    }
}
