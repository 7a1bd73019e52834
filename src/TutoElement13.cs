/*
 * Shows the airports a line can be opened to from the player's hub during the tutorial, and lets
 * the player buy one of them. Init subscribes to the bad-connection and country-lines events, then
 * requests the lines for _myManager._hubId and the parsed country code. OnLinesFinished starts a
 * coroutine that builds one grid entry per returned line, wires each entry to Select, then sorts
 * and reveals the grid. Select fills the buy popup and wires its YES button to ConfirmSelection,
 * which asks the server to open the line. OnLineOpenFinished saves the returned line JSON in
 * PlayerPrefs, where the static lineTuto reads it back, and moves to the next slide.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using I2.Loc;
using SimpleJSON;
using static AM; // AM is the API root class

public class TutoElement13 : ATutoElement
{

    //===================PUBLIC/INSPECTOR================//

    public GameObject _countryGrid; //grille d'affichage des aeroports

    public GameObject _HubPrefab; //prefab du aeroport

    public GameObject _bubble; //bulle bulle

    public GameObject _buyPopup; //popup d'achat

    public GameObject _noAirportAvailable; //afficher quand il n'y a pas d'aeroport dispo

    public string _lineIata; //selected airport

    //=====================PRIVATE=======================//

    private string nameLine;

    /// <summary>
    /// Keeps every entry created by SlowlyCreateLines so that WaitForFrameBeforeSort can activate
    /// the first child of each one.
    /// </summary>
    private List<GameObject> lines; //pour vider les objet

    //Position du tutoriel dans le temps
    public override int _serverStep
    {
        get { return 7; }
    }

    //Position du tutoriel dans le temps
    public override int _positionStep
    {
        get { return 13; }
    }

    //================================================UNITY' FUNCTIONS================================================//
    void Start()
    {
        // Subscribed in Start and removed in OnDestroy, so the buy message is rebuilt whenever the
        // language changes while this element exists.
        LocalizationManager.OnLocalizeEvent += LocalizeEvent;
    }

    //Creation de l'element tutoriel
    public override void Init()
    {
        base.Init();

        // Both handlers stay subscribed until SlowlyCreateLines removes them, after the grid has
        // been shown.
        API.User.OnBadConnection += HandleOnBadConnection;
        API.Lines.OnLinesCountryRequestFinished += OnLinesFinished;

        lines = new List<GameObject>();

        //Requete des lignes disponible
        API.Lines.RequestLinesCountry(_myManager._hubId, int.Parse(_myManager._countryCode));

        // Ended at the end of SlowlyCreateLines on both the failure and success paths.
        MainRouter.ComplexLoader.StartLoading();

        // NO closes only the buy popup, while Close and the error button close the whole tutorial
        // popup.
        EventDelegate.Add(_buyPopup.transform.Find("Buy/NO").GetComponent<UIEventTrigger>().onClick,CloseBuyingPopup);
        EventDelegate.Add(transform.Find("Close").GetComponent<UIEventTrigger>().onClick, AMPopupManager.CloseTutoPopup);
        EventDelegate.Add(transform.Find("Error/Button").GetComponent<UIEventTrigger>().onClick, AMPopupManager.CloseTutoPopup);
    }

    public override void Action()
    {
        Debug.Log("Tuto13");
        _myManager.GoToNextSlide(true);
    }

    //quand une ligne termine d'etre ouverte
    private void OnLinesFinished(APIJSON.LINE.OpenHubLine openHubLine)
    {
        // Runs as a coroutine so the entries are created over several frames.
        StartCoroutine(SlowlyCreateLines(openHubLine));
    }

    //creation des elements de la grille
    IEnumerator SlowlyCreateLines(APIJSON.LINE.OpenHubLine openHubLine)
    {
        // The grid's parent panel stays invisible while entries are built and is set back to 1
        // after the final one-second wait.
        _countryGrid.transform.parent.GetComponent<UIPanel>().alpha = 0.0f;

        //childs de la game
        yield return new WaitForSeconds(1.0f);
        APIJSON.LINE.OpenHubLineLine[] list = openHubLine.list;
        // A status of 0 shows the no-airport message and builds nothing, but the code still goes
        // on to end the loader and unsubscribe.
        if (openHubLine.status == 0)
        {
            Debug.Log("Error stauts 0 on tuto13 step7");
            _noAirportAvailable.SetActive(true);
        }
        else
        {
            UITweener[] tweens = _bubble.GetComponents<UITweener>();
            foreach (UITweener tween in tweens) { tween.PlayForward(); }

            // A successful response with no lines also shows the no-airport message.
            if (list.Length == 0) _noAirportAvailable.SetActive(true);
            else  _noAirportAvailable.SetActive(false);

            for (int i = 0; i < list.Length; i++)
            {
                // Yields one frame before entries 0, 5, 10 and so on, so 12 entries are spread
                // over three frames.
                if (i % 5 == 0)
                    yield return null; //wait 1 frame for the others

                //generate a line
                GameObject Line = NGUITools.AddChild(_countryGrid, _HubPrefab);
                Line.GetComponent<LigneAchatElement>().Initialize(list[i], i, false);

                //add the event
                EventDelegate del = new EventDelegate(this, "Select");
                del.parameters[0].value = list[i].iata;
                // Label is "IATA - name" when city is empty, otherwise "IATA - city - name", and
                // both forms go through AMTools.UnEscapeCharacters.
                del.parameters[1].value = list[i].city.Equals(string.Empty) ? AMTools.UnEscapeCharacters(list[i].iata +" - "+ list[i].name) : AMTools.UnEscapeCharacters(list[i].iata +" - "+ list[i].city+" - "+ list[i].name);
                // Clears any handler already on the prefab's trigger so a click only calls this
                // Select delegate.
                Line.GetComponent<UIEventTrigger>().onClick.Clear();
                EventDelegate.Add(Line.GetComponent<UIEventTrigger>().onClick, del);
                lines.Add(Line);

            }

            // On attends une frame
            yield return StartCoroutine(WaitForFrameBeforeSort());

        }

        //animation de chargement des lignes
        yield return new WaitForSeconds(1.0f);
        _countryGrid.transform.parent.GetComponent<UIPanel>().alpha = 1.0f;

        MainRouter.ComplexLoader.EndLoading();

        API.User.OnBadConnection -= HandleOnBadConnection;
        API.Lines.OnLinesCountryRequestFinished -= OnLinesFinished;
    }

    /// <summary>
    /// Waits one frame so the new children exist under the grid before it is sorted.
    /// </summary>
    IEnumerator WaitForFrameBeforeSort()
    {
        yield return null;
        //on trie les element avec des scale à 0
        _countryGrid.GetComponent<UIGrid>().onCustomSort += (Transform x, Transform y) => { return y.GetComponent<LigneAchatElement>()._cat.CompareTo(x.GetComponent<LigneAchatElement>()._cat); } ;
        // The comparer added above compares y to x, so entries end up in descending order of _cat.
        _countryGrid.GetComponent<UIGrid>().sorting = UIGrid.Sorting.Custom;
        _countryGrid.GetComponent<UIGrid>().Reposition();

        //on attends la fin du replace colonne + la fin du scale de 0 à 1
        yield return new WaitForSeconds(0.5f);

        /// APPEARANCE ANIMATION
        //activation du message dans la late
        for (int i = 0; i < lines.Count; i++)
        {
            // Activating each entry's first child only after the 0.5 s wait makes the entries
            // appear after the grid has finished repositioning.
            lines[i].transform.GetChild(0).gameObject.SetActive(true);
        }

        yield return null;

    }

    //Comportement en cas de perte de connexion
    void HandleOnBadConnection()
    {
        // Hands the error handler the request name and the same hub id and parsed country id that
        // Init used.
        ErrorHandler errorHandler = MainRouter.ErrorHandler;
        Hashtable param = new Hashtable();
        param.Add("Request", "LignesCountry");
        param.Add("hubId", _myManager._hubId);
        param.Add("countryId", int.Parse(_myManager._countryCode));
        errorHandler.OpenError(param);
    }

    //Bouton lignes achetable
    public void Select(string iata, string name)
    {

        // The popup is shown before its text is set and before its scale tween plays forward.
        _buyPopup.SetActive(true);

        string message = ScriptLocalization.Get("Popup/PopupTuto9/BuyPanel/Buy/Action");
        message = message.Replace("#NAME", name);

        _buyPopup.transform.Find("Buy/Action").GetComponent<UILabel>().text = message;
        // Kept so LocalizeEvent can rebuild the same message after a language change.
        nameLine = name;

        _buyPopup.transform.Find("Buy").gameObject.SetActive(true);

        _buyPopup.GetComponent<TweenScale>().PlayForward();

        // CloseBuyingPopup clears the YES handlers, so after a close the next Select starts again
        // with only this delegate.
        EventDelegate del = new EventDelegate(this, "ConfirmSelection");
        del.parameters[0].value = iata;
        EventDelegate.Add(_buyPopup.transform.Find("Buy/YES").GetComponent<UIEventTrigger>().onClick, del);
    }

    //Fermeture popup d'achat
    public void CloseBuyingPopup()
    {
        // Also hides the waiting Label that ConfirmSelection shows.
        _buyPopup.GetComponent<TweenScale>().PlayReverse();

        _buyPopup.transform.Find("Buy/YES").GetComponent<UIEventTrigger>().onClick.Clear();
        _buyPopup.transform.Find("Label").gameObject.SetActive(false);
    }

    //Confirmation de l'achat
    public void ConfirmSelection(string iata)
    {

        // Handlers are removed in OnLineOpenFinished once the response arrives.
        API.User.OnBadConnection += HandleOnBadConnectionAchat;
        API.Lines.OnLineOpened += OnLineOpenFinished;

        // Stored so HandleOnBadConnectionAchat can report which line was being opened.
        _lineIata = iata;

        API.Lines.OpenLine(_myManager._hubId, iata);

        Debug.Log(iata);

        // Hides the buy choices and shows the waiting Label until the server answers.
        _buyPopup.transform.Find("Buy").gameObject.SetActive(false);
        _buyPopup.transform.Find("Label").gameObject.SetActive(true);
    }

    //En cas d'erreur
    void CloseMyPopup()
    {
        // Moves TutoManager's current step back by one before closing the popup.
        TutoManager._instance._currentStep--;
        AMPopupManager.ClosePopup();
    }

    //===================demandé par le tuto line===================//

    public static LineTuto lineTuto
    {
        // Parses the saved JSON only once into bufferNode; after that, later writes to
        // JsonLineTuto are not re-read while bufferNode is non-null. An empty node gives
        // int.MaxValue for all four demands. Otherwise eco, bus, first and cargo are read as ints
        // from "demand".
        get
        {
            if(bufferNode == null)
            {
                bufferNode = SimpleJSON.JSON.Parse(JsonLineTuto);
            }
            if(bufferNode.Count == 0)
            {
                return new LineTuto(new Demand(int.MaxValue,int.MaxValue,int.MaxValue,int.MaxValue));
            }
            else
            {
                return new LineTuto(new Demand(bufferNode["demand"]["eco"].AsInt, bufferNode["demand"]["bus"].AsInt, bufferNode["demand"]["first"].AsInt, bufferNode["demand"]["cargo"].AsInt));
            }
        }
    }

    /// <summary>
    /// Static cache of the parsed JSON, shared by every instance and filled on the first read of
    /// lineTuto.
    /// </summary>
    static JSONNode bufferNode;

    /// <summary>
    /// Persisted in PlayerPrefs under "TutoLineSave", so it survives scene changes and restarts.
    /// </summary>
    static string JsonLineTuto
    {
        get
        {
            return PlayerPrefs.GetString("TutoLineSave");
        }
        set
        {
            PlayerPrefs.SetString("TutoLineSave", value);
        }
    }

    //===================FIN===================//

    #region Open Hub

    //En cas d'erreur bizarre pendant le tuto
    void OnLineOpenFinished(SimpleJSON.JSONNode json)
    {
        // Unsubscribes first, so each purchase attempt handles exactly one response.
        Debug.Log(json);
        API.User.OnBadConnection -= HandleOnBadConnectionAchat;
        API.Lines.OnLineOpened -= OnLineOpenFinished;

        // A status of 0 shows the Error object and closes the buy popup, and the slide does not
        // advance.
        if (json["status"].AsInt == 0)
        {
            _buyPopup.transform.Find("Error").gameObject.SetActive(true);
            CloseBuyingPopup();
            //Popup d'erreur
        }
        else
        {
            CloseBuyingPopup();

            //On enregistre la ligne dans tuto
            TutoElement13.JsonLineTuto = json["line"].ToString();

            _myManager.GoToNextSlide(true);

        }
        // Resources are requested again after both outcomes.
        API.Finance.RequestResources();
    }

    //Comportement en cas de perte de connexion
    void HandleOnBadConnectionAchat()
    {
        // lineId comes from _lineIata, which ConfirmSelection sets before sending the request.
        ErrorHandler errorHandler = MainRouter.ErrorHandler;
        Hashtable param = new Hashtable();
        param.Add("Request", "AchatLigne");
        param.Add("hubId", _myManager._hubId);
        param.Add("lineId", _lineIata);
        errorHandler.OpenError(param);
    }
    #endregion
    void OnDestroy()
    {
        // Pairs with the subscription made in Start.
        LocalizationManager.OnLocalizeEvent -= LocalizeEvent;
    }
    /// <summary>
    /// Before any Select, nameLine is null, and string.Replace with null removes "#NAME" from the
    /// message.
    /// </summary>
    void LocalizeEvent()
    {
        string message = ScriptLocalization.Get("Popup/PopupTuto9/BuyPanel/Buy/Action");
        message = message.Replace("#NAME", nameLine);

        _buyPopup.transform.Find("Buy/Action").GetComponent<UILabel>().text = message;
    }

    //Fermeture du tuto
    public override void Close()
    {
        // Clears the manager's country names, then returns to the previous step.
        base.Close();
        _myManager._countriesName.Clear();
        _myManager.OpenPreviousStep();
    }

}

/// <summary>
/// Holds the Demand built by TutoElement13.lineTuto from the saved line.
/// </summary>
public class LineTuto
{
    public Demand demand;

    public LineTuto(Demand demand)
    {
        this.demand = demand;
    }
}
