/*
 * Shows the AM coin reward saved by the previous step, or skips itself when there is none. Init
 * reads TutoElement14._amCoins and, when it is positive, starts the BuyAmcoinsCongrats animation
 * and the validate button. Otherwise it hides the panel and calls Action after 0.2 s.
 * OnStep9Finished makes the same choice from a step 9 response, using this class's own _amCoins
 * field. Start and LocalizeEvent place a label sprite according to the language and AMTools.isHD.
 */
using UnityEngine;
using System;
using System.Collections;
using I2.Loc;
using SimpleJSON;
using static AM; // AM is the API root class

public class TutoElement15 : ATutoElement
{
    /// <summary>
    /// Filled only by OnStep9Finished; Init uses TutoElement14._amCoins instead.
    /// </summary>
    public int _amCoins;
    //Position du tutoriel dans le temps
    public override int _serverStep
    {
        get { return 11; }
    }

    //Position du tutoriel dans le temps
    public override int _positionStep
    {
        get { return 18; }
    }

    //================================================UNITY' FUNCTIONS================================================//
    void Start()
    {
        LocalizationManager.OnLocalizeEvent += LocalizeEvent;

        // At start only English is positioned; the French position is applied only when
        // LocalizeEvent runs. HD coordinates are twice the others: 400 and -30 against 200 and
        // -15.
        if (LocalizationManager.CurrentLanguage == "English")
        {
            if (AMTools.isHD)
            {
                transform.Find("Panel/WaitingRating/Woman/Sprite/Label/Sprite").localPosition = new Vector3(400, -30, 0);
            }
            else
            {
                transform.Find("Panel/WaitingRating/Woman/Sprite/Label/Sprite").localPosition = new Vector3(200, -15, 0);
            }
        }

    }

    //Creation de l'element tutoriel
    public override void Init()
    {
        base.Init();
        if (TutoElement14._amCoins > 0)
        {
            
            //chiffre
            GetComponent<BuyAmcoinsCongrats>().StartAnimations(1);

            //bouton
            transform.Find("Panel/WaitingRating/Woman/BtnValider").GetComponent<TweenScale>().PlayForward();
        }
        else
        {
            // The panel is made invisible so the skipped slide does not flash on screen; Invoke
            // finds Action by name.
            gameObject.GetComponent<UIPanel>().alpha = 0;
            Invoke("Action", 0.2f);
        }
    }


    //Requete Step 9
    void OnStep9Finished(APIJSON.WELCOME.Step9 node)
    {
        Debug.Log(node);
        if (node.status == 0)
        {
            Debug.Log("Error stauts 0 on tuto15 step9:" + node.ToString());
        }
        else
        {
            // A positive amount runs base.Init again before starting the animations, and zero or
            // less goes straight to Action.
            _amCoins = node.list.amCoinsAmount;
            if (_amCoins > 0)
            {
                Debug.Log("FEW AMC");
                base.Init();

                //chiffre
                GetComponent<BuyAmcoinsCongrats>().StartAnimations(1);

                //bouton
                transform.Find("Panel/WaitingRating/Woman/BtnValider").GetComponent<TweenScale>().PlayForward();
            }
            else
            {
                Debug.Log("NO AMC");
                Action();
            }
        }

        // Both handlers are removed whatever the status was.
        API.User.OnBadConnection -= HandleOnBadConnection;
        API.Welcome.OnWelcomeStep9RequestFinished -= OnStep9Finished;
    }

    //Validation du tuto
    public override void Action()
    {
        Debug.Log("Tuto15");
        _myManager.GoToNextSlide(true);
    }

    //Comportement en cas de perte de connexion
    void HandleOnBadConnection()
    {
        ErrorHandler errorHandler = MainRouter.ErrorHandler;
        Hashtable param = new Hashtable();
        param.Add("Request", "Welcome9");
        errorHandler.OpenError(param);
    }

    void OnDestroy()
    {
        LocalizationManager.OnLocalizeEvent -= LocalizeEvent;
    }
    void LocalizeEvent()
    {
        // French and English each have HD and non-HD positions; with any other language the sprite
        // keeps its current position.
        if (LocalizationManager.CurrentLanguage == "French")
        {
            if (AMTools.isHD)
            {
                transform.Find("Panel/WaitingRating/Woman/Sprite/Label/Sprite").localPosition = new Vector3(874.4f, -30, 0);
            }
            else
            {
                transform.Find("Panel/WaitingRating/Woman/Sprite/Label/Sprite").localPosition = new Vector3(437.2f, -15, 0);
            }
        }
        else if (LocalizationManager.CurrentLanguage == "English")
        {
            if (AMTools.isHD)
            {
                transform.Find("Panel/WaitingRating/Woman/Sprite/Label/Sprite").localPosition = new Vector3(400, -30, 0);
            }
            else
            {
                transform.Find("Panel/WaitingRating/Woman/Sprite/Label/Sprite").localPosition = new Vector3(200, -15, 0);
            }
        }
    }
}
