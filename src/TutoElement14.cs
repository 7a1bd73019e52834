/*
 * Tutorial step that, on validation, sends the welcome step 9 request and moves on once the server
 * answers. The AM coin amount from a successful response is saved in PlayerPrefs through the
 * static _amCoins, which TutoElement15.Init reads. Action hides the validate button and blocks
 * repeat calls with isAction until a response arrives. A failed response shows the button again
 * and allows another try.
 */
using UnityEngine;
using System;
using System.Collections;
using SimpleJSON;
using static AM; // AM is the API root class

public class TutoElement14 : ATutoElement
{
    //=================== PRIVATE ===================//
    private bool isAction;

    /// <summary>
    /// Stored under the PlayerPrefs key "tutoAMC", and GetInt returns 0 when the key has never been
    /// set.
    /// </summary>
    public static int _amCoins
    {
        get
        {
            return PlayerPrefs.GetInt("tutoAMC");
        }
        set
        {
            PlayerPrefs.SetInt("tutoAMC", value);
        }
    }
    //Position du tutoriel dans le temps
    public override int _serverStep
    {
        get { return 9; }
    }

    //Position du tutoriel dans le temps
    public override int _positionStep
    {
        get { return 14; }
    }

    //================================================UNITY' FUNCTIONS================================================//

    void Start()
    {
        // The skip button is hidden as soon as the element starts.
        transform.Find("BtnSkip").gameObject.SetActive(false);
    }

    //Creation de l'element tutoriel
    public override void Init()
    {
        base.Init();

        transform.Find("Conseil/Sprite").GetComponent<TweenScale>().PlayForward();
        transform.Find("Conseil/Sprite2").GetComponent<TweenScale>().PlayForward();
        transform.Find("BtnValider").GetComponent<TweenScale>().PlayForward();

    }

    //Validation du tuto
    public override void Action()
    {

        // Blocks repeated validation while a request is pending; only a status-0 response resets
        // it.
        if (isAction) { return; }
        isAction = true;

        Debug.Log("Tuto14");

        transform.Find("BtnValider").gameObject.SetActive(false);

        API.User.OnBadConnection += HandleOnBadConnection;
        API.Welcome.OnWelcomeStep9RequestFinished += OnStep9Finished;
        API.Welcome.RequestWelcomeStep9();


    }

    //Requete Step 9
    void OnStep9Finished(APIJSON.WELCOME.Step9 node)
    {
        Debug.Log(node);
        if (node.status == 0)
        {
            Debug.Log("Error stauts 0 on tuto15 step9:" + node.ToString());
            transform.Find("BtnValider").gameObject.SetActive(true);
            isAction = false;
        }
        else
        {
            // Saved before advancing so the next slide can read the amount.
            _amCoins = node.list.amCoinsAmount;
            _myManager.GoToNextSlide(true);

        }

        // Handlers are removed after both success and failure.
        API.User.OnBadConnection -= HandleOnBadConnection;
        API.Welcome.OnWelcomeStep9RequestFinished -= OnStep9Finished;
    }

    //Comportement en cas de perte de connexion
    void HandleOnBadConnection()
    {
        // Only the request name is passed, because step 9 takes no parameters here.
        ErrorHandler errorHandler = MainRouter.ErrorHandler;
        Hashtable param = new Hashtable();
        param.Add("Request", "Welcome9");
        errorHandler.OpenError(param);
    }

}
