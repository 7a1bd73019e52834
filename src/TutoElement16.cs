/*
 * Tutorial step that lists aircraft from the "long" category and shows a round-trip time for each
 * aircraft that can fly the player's first line. Init sends two requests: the aircraft buying list
 * and all lines. The aircraft handler fills the grid, reusing children from the reserve, and sets
 * _isAircraftLoaded at the end. The lines handler starts the Lines coroutine, which polls that
 * flag before it reads the grid. Clicking an aircraft calls Select, which stores it on the manager
 * and moves to the next slide.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using SimpleJSON;
using static AM; // AM is the API root class

public class TutoElement16 : ATutoElement
{

    //===================PUBLIC/INSPECTOR================//
    //Contient la liste des avions
    public GameObject _aircraftGrid;

    //Contient les avions non placé
    public GameObject _aircraftReserve;

    //prefab de la ligne page report
    public GameObject _aircraftPrefab;

    //bubble de quantité
    public GameObject _bubble;

    //=================== PRIVATE ===================//

    //determine si la liste des avions est chargé
    bool _isAircraftLoaded;

    //Position du tutoriel dans le temps
    public override int _serverStep
    {
        get { return 11; }
    }

    //Position du tutoriel dans le temps
    public override int _positionStep
    {
        get { return 16; }
    }

    //================================================UNITY' FUNCTIONS================================================//

    void Start()
    {

    }

    //Creation de l'element tutoriel
    public override void Init()
    {
        base.Init();
        // Removed only in OnAircraftBuyingListFinished, not in the lines handler.
        API.User.OnBadConnection += HandleOnBadConnection;
        API.Aircrafts.OnAircraftBuyingListRequestFinished += OnAircraftBuyingListFinished;
        API.Aircrafts.RequestAircraftBuyingList("long");
        API.Lines.OnAllLinesRequestFinished += OnLineRequestFinished;
        API.Lines.RequestAllLines();

    }

    //Validation du tuto
    public override void Action()
    {
        Debug.Log("Tuto16");
        _myManager.GoToNextSlide(true);
    }

    void OnLineRequestFinished(APIJSON.LINE.LinesProfileResult linesProfileResult)
    {
        Debug.Log(linesProfileResult);
        if (linesProfileResult.status == 0)
        {
            Debug.Log("Error stauts 0 on tuto13 step7");
        }
        else
        {
            // Only the first line of the result is used for the range and duration check.
            if (Lines(linesProfileResult.lines[0]) == null)
            {
                //sentry
                Dictionary<string, object> extra = new Dictionary<string, object>();
                extra.Add("Lines(json [\"lines\"] [0]", Lines(linesProfileResult.lines[0]));
                AMTools.CallBackFunction<System.NullReferenceException>("TutoElement16.OnLineRequestFinished:Coroutine return null", this.gameObject, extra, () => { throw new System.NullReferenceException(); });
            }

            else
            {
                StartCoroutine(Lines(linesProfileResult.lines[0]));
            }
        }
        // Unsubscribed after both outcomes, so only one response is handled.
        API.Lines.OnAllLinesRequestFinished -= OnLineRequestFinished;
    }

    IEnumerator Lines(APIJSON.LINE.LineProfile lineProfile)
    {
        // Waits one frame, then polls every frame until the aircraft grid has been filled.
        yield return null;
        while (!_isAircraftLoaded)
        {
            yield return null;
        }
        float dist = lineProfile.distance;
        foreach (Transform aicraft in _aircraftGrid.transform)
        {

            // Only aircraft whose range covers the line distance get a duration and the in-range
            // flag; the others keep their values.
            if (aicraft.GetComponent<AircraftBuyingElement>()._rayon >= dist)
            {
                // One way is 1200 s, plus the rounded flight time, plus another 1200 s. The round
                // trip doubles that and adds 2400 s. For example, dist 1000 and speed 850 give
                // 4235 s of flight, 6635 s one way and 15670 s for the trip.
                float speed = aicraft.GetComponent<AircraftBuyingElement>()._vitesse;
                // Calcul le temps de vol:
                float oneWay = 1200 + Mathf.Round((dist / speed) * 3600) + 1200;

                // temps aller retour
                float trip = oneWay * 2 + 2400;
                // Rounds the trip up to the next 15-minute multiple: 15670 % 900 is 370, so 530 is
                // added and the trip becomes 16200 s.
                if (trip % 900 != 0)
                {
                    float exact = 900 - (trip % 900);
                    trip = trip + exact;
                }
                TimeSpan t = TimeSpan.FromSeconds(trip);
                // Hours come from the floored TotalHours and minutes from t.Minutes, so 16200 s is
                // shown as "04h30".
                aicraft.GetComponent<AircraftBuyingElement>()._durration.text = string.Format("{0:00}h{1:00}", Mathf.FloorToInt((float)t.TotalHours), t.Minutes);

                aicraft.GetComponent<AircraftBuyingElement>()._isInLineRange = true;

            }
        }

    }

    void OnAircraftBuyingListFinished(APIJSON.AIRCRAFTS.AircraftBuyList aircraftBuyList)
    {
        // The list is read before the status is checked; it is only iterated when the status is
        // non-zero.
        APIJSON.AIRCRAFTS.Aircraft[] list = aircraftBuyList.aircrafts;


        // Hidden while the grid is refilled and shown again at the end, whatever the status was.
        _aircraftGrid.transform.parent.GetComponent<UIPanel>().alpha = 0.0f;

        if (aircraftBuyList.status == 0) Debug.Log("Error stauts 0 on tuto13 step7");
        else
        {

            UITweener[] tweens = _bubble.GetComponents<UITweener>();
            foreach (UITweener tween in tweens) { tween.PlayForward(); }

            for (int i = 0; i < list.Length; i++)
            {
                // avion
                GameObject aircraft;

                //recupere dans la réserve si dispo
                if (_aircraftReserve.transform.childCount > 0)
                {
                    // Takes a child from the reserve and moves it under the grid; a new prefab
                    // instance is created only when the reserve is empty.
                    aircraft = _aircraftReserve.transform.GetChild(0).gameObject;
                    aircraft.transform.parent = _aircraftGrid.transform;
                }
                else
                { //sinon creer un nouveau
                    aircraft = NGUITools.AddChild(_aircraftGrid, _aircraftPrefab);
                }

                // affiche les informations de l'avion
                aircraft.GetComponent<AircraftBuyingElement>().Initialisation(list[i]);

                //ajoute evenement au clic
                aircraft.GetComponent<UIEventTrigger>().onClick.Clear();
                // The delegate finds Select by name and passes it the whole Aircraft object from
                // the list.
                EventDelegate del = new EventDelegate(this, "Select");
                del.parameters[0].value = list[i];
                EventDelegate.Add(aircraft.GetComponent<UIEventTrigger>().onClick, del);

                //active les quantitée
                aircraft.transform.GetChild(0).gameObject.SetActive(true);

            }
            //  on reapplique une grille
            _aircraftGrid.GetComponent<UIGrid>().Reposition();
        }
        // Runs after both outcomes, so a failed request still sets _isAircraftLoaded and lets
        // Lines continue over an unfilled grid.
        _aircraftGrid.transform.parent.GetComponent<UIPanel>().alpha = 1.0f;
        API.User.OnBadConnection -= HandleOnBadConnection;
        API.Aircrafts.OnAircraftBuyingListRequestFinished -= OnAircraftBuyingListFinished;

        _isAircraftLoaded = true;
    }


    //Comportement en cas de perte de connexion
    void HandleOnBadConnection()
    {
        // Reports the aircraft list request with its category, so the error handler knows which
        // call failed.
        ErrorHandler errorHandler = MainRouter.ErrorHandler;
        Hashtable param = new Hashtable();
        param.Add("Request", "AircraftBuyingList");
        param.Add("category", "Long");

        errorHandler.OpenError(param);
    }
    // quand on valide l'avion
    public void Select(APIJSON.AIRCRAFTS.Aircraft aircraft)
    {
        // The chosen aircraft is stored on the manager before advancing, so the next slide can
        // read it.
        _myManager._aircraftSave = aircraft;
        _myManager.GoToNextSlide(true);
    }
}
