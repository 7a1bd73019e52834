/*
 * Replays the delivery of the bought aircraft. Init saves the manager's bought aircraft and date
 * into PlayerPrefs once, reads them back into API_AM_Info, and passes them to
 * WaitingListMover.FinishLastDelivery.
 */
using System;
using UnityEngine;
using I2.Loc;

public class TutoElement19 : ATutoElement
{
    public override int _serverStep
    {
        get
        {
            return 13;
        }
    }

    public override int _positionStep
    {
        get
        {
            return 19;
        }
    }

    private void Start()
    {
        // In English the sprite under Label3 is moved; the HD offsets are double the standard
        // ones.
        if (LocalizationManager.CurrentLanguage == "English")
        {
            if (AMTools.isHD)
            {
                this.transform.Find("Conseil/Sprite/Label3/Sprite").localPosition = new Vector3(794, -18, 0);
            }
            else {
                this.transform.Find("Conseil/Sprite/Label3/Sprite").localPosition = new Vector3(397, -9, 0);
            }
        }

    }
    public override void Init()
    {
        base.Init();
        this.transform.Find("Conseil/Sprite").GetComponent<TweenScale>().PlayForward();
        // The keys are written only when neither exists, so a rerun keeps the first saved purchase
        // instead of overwriting it.
        if (!PlayerPrefs.HasKey("lastEventNodeTuto") && !PlayerPrefs.HasKey("lastEventServerDateTuto"))
        {
            try
            {
                PlayerPrefs.SetString("lastEventNodeTuto", JsonUtility.ToJson(this._myManager._boughtAircraft));
                PlayerPrefs.SetString("lastEventServerDateTuto", this._myManager._dt.ToString());
            }
            catch (Exception) {
                Debug.Log("NO LAST EVENT");
            }

        }
        // The values are read back even right after writing them. Any failure while parsing or
        // finishing the delivery is only logged.
        try
        {
            API_AM_Info.lastEventNode = JsonUtility.FromJson<APIJSON.AIRCRAFTS.BoughtAircraft>(PlayerPrefs.GetString("lastEventNodeTuto")).events;
            API_AM_Info.lastEventServerDate = AMTools.GetDateTime(PlayerPrefs.GetString("lastEventServerDateTuto"));
            WaitingListMover.FinishLastDelivery(API_AM_Info.lastEventNode, API_AM_Info.lastEventServerDate);
        }
        catch (Exception) {
            Debug.Log("NO LAST EVENT");
        }

    }

    public override void Action()
    {
        Debug.Log("Tuto19");
        this._myManager.GoToNextSlide(true);
    }

    void OnDestroy()
    {
    }

}
