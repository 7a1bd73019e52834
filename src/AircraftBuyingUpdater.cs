/*
 * Shows the aircraft category choice popup: SetParameters wires the close trigger and the category
 * triggers, and each category trigger calls TypeBuyingAircraft with an index from 0 to 3. That
 * index maps to "short", "middle", "long" or "cargo", and OpenAircraftBuyingList opens the
 * "Aircraft Buying List" popup with that string as its "aircraftType" parameter. The cargo trigger
 * is wired only when API_AM_Info.HasCargo is true. Init resets the selection state each time the
 * popup is prepared.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;

///<summary>
///Cette classe s'occupe de l'ouverture du choix de la categorie d'avion
///</summary>
public class AircraftBuyingUpdater : AMPopup {

    /// <summary>
    /// Index of the last chosen category, from 0 to 3, or -1 when none has been chosen since Init.
    /// </summary>
    private int _typeOfAicraft = -1;
    private bool loading = false;

    private static AircraftBuyingUpdater _instance;

    void Start() {
        _instance = this;
    }

    public override void SetParameters()
    {
        base.SetParameters();
        _loadingContainer = gameObject;

        //Close button
        EventDelegate.Add(transform.Find("Close").GetComponent<UIEventTrigger>().onClick, () =>
        {
            AMPopupManager.ClosePopup();
        });

        //1st button
        EventDelegate.Add(transform.Find("BUTTONS").GetChild(0).GetComponent<UIEventTrigger>().onClick, () =>
        {
            TypeBuyingAircraft(0);
        });

        //2nd button
        EventDelegate.Add(transform.Find("BUTTONS").GetChild(1).GetComponent<UIEventTrigger>().onClick, () =>
        {
            TypeBuyingAircraft(1);
        });

        //3nd button
        EventDelegate.Add(transform.Find("BUTTONS").GetChild(2).GetComponent<UIEventTrigger>().onClick, () =>
        {
            TypeBuyingAircraft(2);
        });

        //4th button
        if (API_AM_Info.HasCargo)
        {
            // Cargo is checked here and again in TypeBuyingAircraft, so index 3 reaches the list
            // only when HasCargo is true.
            EventDelegate.Add(transform.Find("BUTTONS").GetChild(3).GetComponent<UIEventTrigger>().onClick, () =>
            {
                TypeBuyingAircraft(3);
            });
        }
        else
        {
            // Without cargo, the fourth button is drawn at half alpha and its UIButton is
            // disabled, and it gets no click handler.
            transform.Find("BUTTONS").GetChild(3).GetComponent<UISprite>().alpha= .5f;
            transform.Find("BUTTONS").GetChild(3).GetComponent<UIButton>().enabled = false;
        }

        PlaneAcquisitionTypeStaticHandler.Init(transform.Find("Slider").GetComponent<UISlider>(), true);
    }

    public override void Init()
    {
        base.Init();
        BugHandler.SetCurrentPosition("Achat d'avion(Selection catégorie)");
        _typeOfAicraft = -1;
        _refresh = false;
        loading = false;
    }

    void TypeBuyingAircraft(int categorie) {
        Debug.Log("caté : " + categorie);
        // For example, categorie 1 sets _typeOfAicraft to 1 and opens the list with "middle". A
        // value outside 0 to 3 only logs an error and keeps the previous index.
        switch (categorie) {
            case 0:
                _typeOfAicraft = 0;
                OpenAircraftBuyingList("short");
                break;
            case 1:
                _typeOfAicraft = 1;
                OpenAircraftBuyingList("middle");
                break;
            case 2:
                _typeOfAicraft = 2;
                OpenAircraftBuyingList("long");
                break;
            case 3:
                if (API_AM_Info.HasCargo)
                {
                    Debug.Log("Go to buy cargo aircraft");
                    _typeOfAicraft = 3;
                    OpenAircraftBuyingList("cargo");
                }
                break;
            default:
                Debug.LogError("Attempting to buy a plane without the good categorie");
                break;
        }

    }

    public override void Close()
    {

        // Unity's implicit bool on objects is false for null or destroyed instances, so newHub is
        // cleared only when a live instance exists.
        if(AircraftBuyingParameters._instance)
        {
            AircraftBuyingParameters._instance.newHub = false;
        }

    }


    void OpenAircraftBuyingList(string aircraftType)
    {
        // Each call builds a new table, so no parameters carry over between openings.
        Hashtable paras = new Hashtable();
        paras.Add("aircraftType", aircraftType);
        AMPopupManager.instance.OpenPopupWithParams("Aircraft Buying List", paras, false);
    }


}
