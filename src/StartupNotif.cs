/*
 * Shows a startup panel that sums up an airline's activity since the last visit: flights,
 * passengers, payload, money earned, structural profit and rank. The panel lays out its columns
 * based on which of them are shown. OpenNotif activates the panel and runs AreResourcesReady on
 * MainRouter. That coroutine waits for the cloud animation and the resource update, then reports
 * two leaderboard scores, may queue a star popup on NextButton, and fills the labels. If no
 * since-last-visit data is present, it runs HandleCredentialChanges instead. That method prompts a
 * guest player on the tutorial airline to change the mail first and the password afterwards, at
 * most once every two hours. Close and SimpleClose scale the panel out, deactivate it when the
 * tween finishes and re-show the buttons; only Close runs the credential check. OpenTutoTS and
 * CloseTutoTS drive a separate set of tutorial tweens.
 */
using System.Collections;
using UnityEngine;

public class StartupNotif : MonoBehaviour 
{
    const string END_RANK_LABEL = "[-]"; 


    public ParticleSystem particleSystemBillet;
    public UITweener[] tweensToBootTutoTS;
    public UITweener[] bootParams;

	/// <summary>
	/// These are read from localization in Awake, so they follow the language active at that
	/// moment.
	/// </summary>
	string START_MONEY_LABEL;
	string END_MONEY_LABEL;
	string NO_MONEY_LABEL;

	string START_RANK_LABEL;

	public GameObject ChangingMailPrefab;
	public GameObject ChangingPasswordPrefab;

	public UILabel flightCount;
	public UILabel tookOffLabel;

	public UILabel PAXCount;
    public UILabel payloadCount;
	public UILabel CAPrefix;
	public UILabel CACount;

	public UILabel TSCount;

	public UILabel rankLabel;

	public GameObject leftObject;
	public GameObject centerObject;
	public GameObject rightObject;

	public GameObject offsetObject;

	public GameObject rankObject;

	public GameObject starPrefab;

	public GameObject RankingDetailButton;

	public GameObject[] Buttons;

	/// <summary>
	/// -1 means no star popup has been queued yet; afterwards it holds the star count last queued,
	/// so the same count is not queued twice.
	/// </summary>
	int oldStars = -1;

	TweenScale scale;

	EventDelegate evDel;

	void Awake()
	{
		Debug.LogError("LOG");
		START_MONEY_LABEL = I2.Loc.ScriptLocalization.Get("MenuRoot/PanelDayNotif/Message1Bis");
		END_MONEY_LABEL = I2.Loc.ScriptLocalization.Get("MenuRoot/PanelDayNotif/Message2");
		NO_MONEY_LABEL = I2.Loc.ScriptLocalization.Get("MenuRoot/PanelDayNotif/Message3");

		START_RANK_LABEL = I2.Loc.ScriptLocalization.Get("MenuRoot/PanelDayNotif/Message4");

		// The ranking button shows only when the user is signed in to the social platform and the
		// multiplier is at most 1. Score reporting below uses the same rule.
		if(Social.localUser.authenticated && APIJSON.USER.AuthenticatedUser.Instance.multiplier <= 1){
			RankingDetailButton.SetActive(true);
			Debug.Log("Enable RANKING BUTTON");
		}else{
			RankingDetailButton.SetActive(false);
			Debug.Log("Disable RANKING BUTTON");
		}
	}

	/// <summary>
	/// This flag is static and shared by all instances. It is true from the moment the data is
	/// shown until Close or SimpleClose.
	/// </summary>
	public static bool isOpened = false;

	public void OpenRanking()
	{
		if(Social.localUser.authenticated)
			Social.ShowLeaderboardUI();
	}

	public void HideButtons()
	{
		for (int i = 0; i < Buttons.Length; i++)
		{
			Buttons[i].SetActive(false);
		}
	}
	
	/// <summary>
	/// The loop stops at Length - 1, so the last button is never re-activated here, while
	/// HideButtons hides every button.
	/// </summary>
	public void DisplayButtons()
	{
		for (int i = 0; i < Buttons.Length - 1; i++)
		{
			Buttons[i].SetActive(true);
		}
	}

	public void OpenNotif( APIJSON.AIRLINE.Airline node )
	{
		gameObject.SetActive(true);
		// The coroutine runs on MainRouter, not on this component.
		MainRouter.Instance.StartCoroutine(AreResourcesReady(node));
	}

	void OpenPopupStars(int type, float timeToWait)
	{
		// The star popup is added under this panel's parent. GainStars looks for "Particle System
		// Stars" under its own parent, which is that same object.
		GameObject obj = NGUITools.AddChild(transform.parent.gameObject, starPrefab);
		StartCoroutine(obj.GetComponent<GainStars>().SetTypeStars(type, timeToWait));
	}

	IEnumerator AreResourcesReady(APIJSON.AIRLINE.Airline node)
	{
        while (NuageManager.instance.nuageAnimationInProgress)
            yield return null;
        if (GuidedTourManager.instance.isGuidedVisiteInProgress)
            GuidedTourManager.StopAll();
		
		// A non-empty origin parameter keeps the buttons hidden while the panel is shown.
		if(!string.IsNullOrEmpty(OriginManager.OriginParameter))
		{
			HideButtons();
		}
		else
		{
			DisplayButtons();
		}

		Debug.Log("NODE:" +  node.ToString());
		while (!ResourcesUpdater.resourcesReady)
			yield return null;

		isOpened = true;
		if(APIJSON.USER.AuthenticatedUser.Instance.multiplier <= 1 &&Social.localUser.authenticated){
			// The callbacks ignore the result, so a failed report has no effect here.
			Social.ReportScore(node.profile.structuralProfit,"LEADERBOARD_ID_TS_PLACEHOLDER",(bool success) =>{
				return;
			});
			Social.ReportScore(node.profile.flightsCa,"LEADERBOARD_ID_CA_PLACEHOLDER",(bool success) =>{
				return;
			});
		}

		// Integer division maps the stars to a popup type: 0-4 stars give 0, 5-9 give 1, and 12
		// stars give 12 / 5 = 2.
		if(node.profile.hasNewStar && oldStars != node.profile.stars){
			// OpenPopupStars is bound by name, and its parameters are set by position: the type
			// first, then the delay, which is this panel's own scale duration.
			evDel = new EventDelegate(this, "OpenPopupStars");
			evDel.parameters[0].value = node.profile.stars / 5;
			evDel.parameters[1].value= this.GetComponent<TweenScale>().duration;
			EventDelegate.Add(transform.Find("NextButton").GetComponent<UIEventTrigger>().onClick, evDel);
			oldStars = node.profile.stars;
		}
		else
		{
			// When no new star is gained, any earlier delegate is removed so an old star popup
			// does not fire again from NextButton.
			if(evDel != null){
				EventDelegate.Remove(transform.Find("NextButton").GetComponent<UIEventTrigger>().onClick, evDel);
			}
		}

		System.DateTime date = node.GetScriptDateTime();
		// The date is saved as text in the current culture's format.
		PlayerPrefs.SetString("lastStartupNotifDisplayed", date.ToString());
		if(node.profile.flightsSince != null)
		{
			AudioManager.Instance.PlayOneShot("event:/Feedbacks/login_jingle");
			
			// A missing flightsBenefSince gives 0. Otherwise the string is parsed with
			// double.Parse, which throws on text that is not a number.
			double diff = node != null && node.profile != null && node.profile.flightsSince != null && node.profile.flightsSince.flightsBenefSince != null ? double.Parse(node.profile.flightsSince.flightsBenefSince) : 0;

			if ( scale == null )
				scale = GetComponent<TweenScale>();
			// Clearing onFinished removes the deactivate handler added by an earlier Close, so the
			// panel does not switch itself off after scaling in.
			scale.onFinished.Clear();
			scale.PlayForward();

			// Gains of 3,000,000 or more also play the banknote particles and the money sound.
			if ( diff >= 3000000 )
			{
				particleSystemBillet.Play();
				AudioManager.Instance.PlayOneShot("event:/Specials/MoneyDrop");
			}
			if(node.profile.flightsSince.flightsCount <= 0)
			{
				leftObject.SetActive(false);
			}
			else
			{
				leftObject.SetActive(true);
				flightCount.text = AMTools.FormatNumberWithSpace(node.profile.flightsSince.flightsCount, false, false) + " " + I2.Loc.ScriptLocalization.Get("MenuRoot/PanelDayNotif/Left/NbVols");
				// Exactly one flight uses the singular label; any larger count uses the plural
				// one.
				if(node.profile.flightsSince.flightsCount == 1)
				{
					tookOffLabel.text = I2.Loc.ScriptLocalization.Get("MenuRoot/PanelDayNotif/Left/Label2");
				}
				else
				{
					tookOffLabel.text = I2.Loc.ScriptLocalization.Get("MenuRoot/PanelDayNotif/Left/Label1");
				}
				PAXCount.text = AMTools.FormatNumberWithSpace(node.profile.flightsSince.paxCarried, false, false) + " " + I2.Loc.ScriptLocalization.Get("MenuRoot/PanelDayNotif/Left/PAX");
			}
            if ( API_AM_Info.HasCargo )
            {
                payloadCount.gameObject.SetActive( true );
                payloadCount.text = AMTools.FormatNumberWithSpace(node.profile.flightsSince.payloadCarried, false, false) + " " + I2.Loc.ScriptLocalization.Get("MenuRoot/PanelDayNotif/Left/Poids");    
            }
            else
            {
                payloadCount.gameObject.SetActive(false);
            }

			ResourcesUpdater.lastDollarAmount = ResourcesUpdater.dollars;
			// A difference of zero or below shows the no-money label and hides the amount.
			if( diff > 0)
			{
				CAPrefix.text = START_MONEY_LABEL.ToUpperInvariant();
				CACount.gameObject.SetActive(true);
				CACount.text = "+" + AMTools.FormatNumberWithSpace(diff, false, false) + "$";
			}
			else
			{
				CAPrefix.text = NO_MONEY_LABEL.ToUpperInvariant();
				CACount.gameObject.SetActive(false);
			}

			//TS
			if(node.profile.structuralProfit == 0)
			{
				rightObject.SetActive(false);
			}
			else
			{
				rightObject.SetActive(true);
				TSCount.text = AMTools.FormatNumberWithSpace(node.profile.structuralProfit, false, false) + "$";
			}
			//Rank

			string valueEnd = string.Empty;
			// Ranks 1 to 3 get their own localized suffix, and any other rank gets the generic
			// one. For example, rank 5 shows "5" followed by the generic suffix in upper case.
			if(node.profile.rank == 1)
				valueEnd = I2.Loc.ScriptLocalization.Get("Number/ValuePremier");
			else if(node.profile.rank == 2)
				valueEnd = I2.Loc.ScriptLocalization.Get("Number/ValueDeuxieme");
			else if(node.profile.rank == 3)
				valueEnd = I2.Loc.ScriptLocalization.Get("Number/ValueTroisieme");
			else valueEnd = I2.Loc.ScriptLocalization.Get("Number/ValueGlobalRank");

			// Rank 0 hides the rank block completely.
			if(node.profile.rank == 0){
				Debug.Log("Disabling Rank");
				rankObject.SetActive(false);
			}else{
				rankObject.SetActive(true);
				rankLabel.text = node.profile.rank + valueEnd.ToUpperInvariant();
			}
			// The layout uses the active states set just above. With both columns shown or both
			// hidden, the offset is centered. With only the right column, it shifts left by 133
			// units (266 in HD). With only the left column, it shifts right by the same amount.
			if((rightObject.activeSelf && leftObject.activeSelf) || (!rightObject.activeSelf && !leftObject.activeSelf))
				offsetObject.transform.localPosition = new Vector3(0, 0, 0);
			if(rightObject.activeSelf && !leftObject.activeSelf)
				offsetObject.transform.localPosition = AMTools.isHD ? new Vector3(-266, 0, 0) : new Vector3(-133, 0, 0);
			if(!rightObject.activeSelf && leftObject.activeSelf)
				offsetObject.transform.localPosition = AMTools.isHD ? new Vector3(266, 0, 0) : new Vector3(133, 0, 0);
		}
		else
		{
			HandleCredentialChanges();
		}
	}

	public void HandleCredentialChanges(){
		// The prompts apply only to a guest whose stored tutorial airline ID matches the current
		// player ID.
		if(PlayerPrefs.HasKey("GUEST") && PlayerPrefs.HasKey("TutoAirlineID") && (PlayerPrefs.GetInt("TutoAirlineID") == API_AM_Info._id_player))
		{
			if(!PlayerPrefs.HasKey("LastIDAsked")){
				// Starting five days in the past lets the first two-hour check pass at once.
				PlayerPrefs.SetString("LastIDAsked", System.DateTime.Now.AddDays(-5).ToString());
			}

			if(!PlayerPrefs.HasKey("MailChanged"))
			{
				PlayerPrefs.SetInt("MailChanged", 0);
				PlayerPrefs.SetInt("PasswordChanged", 0);
			}

			Debug.Log(API_AM_Info._isInTuto);
				if(PlayerPrefs.HasKey("MailChanged"))
				{
					if(PlayerPrefs.GetInt("MailChanged") == 0)
					{
						// The mail prompt comes first. The password prompt appears only once
						// MailChanged is 1. Each prompt resets LastIDAsked, keeps at least two
						// hours between prompts and never shows during the tutorial.
						if(((System.DateTime.Now) - (System.DateTime.Parse(PlayerPrefs.GetString("LastIDAsked")))).TotalHours >= 2 && !API_AM_Info._isInTuto)
						{
							HandleChangeMail();
						}
					}else if(PlayerPrefs.GetInt("MailChanged") == 1){
						if(PlayerPrefs.GetInt("PasswordChanged") == 0)
						{
							if(((System.DateTime.Now) - (System.DateTime.Parse(PlayerPrefs.GetString("LastIDAsked")))).TotalHours >= 2 && !API_AM_Info._isInTuto){
								PlayerPrefs.SetString("LastIDAsked", System.DateTime.Now.ToString());
								// The prompt is added under the camera that renders the "Menu"
								// layer.
								GameObject password = NGUITools.AddChild(NGUITools.FindCameraForLayer(LayerMask.NameToLayer("Menu")).gameObject, ChangingPasswordPrefab);
								password.GetComponent<TweenScale>().PlayForward();
							}
						}
					}
				}
		}
	}

	public void HandleChangeMail()
	{
		Debug.Log("Surprise !");
		PlayerPrefs.SetString("LastIDAsked", System.DateTime.Now.ToString());
		GameObject mail = NGUITools.AddChild(NGUITools.FindCameraForLayer(LayerMask.NameToLayer("Menu")).gameObject, ChangingMailPrefab);
		mail.GetComponent<TweenScale>().PlayForward();
	}

	/// <summary>
	/// This is the same as Close, except that it does not run the credential check.
	/// </summary>
	public void SimpleClose()
	{
		isOpened = false;
		if ( scale == null )
			scale = GetComponent<TweenScale>();
		
		// A new handler is added on each close; AreResourcesReady clears the list before the next
		// scale-in.
		EventDelegate.Add( scale.onFinished, () => 
		{
			gameObject.SetActive( false );
		} );
		
		scale.PlayReverse();
		OriginManager.OpenReceivedCategory();
		// Once the scale-out duration has passed, all buttons except the last are shown again.
		StartCoroutine( Disable( GetComponent<TweenScale>().duration ) );		
	}

	public void Close()
	{
		isOpened = false;
		if ( scale == null )
			scale = GetComponent<TweenScale>();
		
		EventDelegate.Add( scale.onFinished, () => 
		{
			gameObject.SetActive( false );
		} );
		
		scale.PlayReverse();
		OriginManager.OpenReceivedCategory();
		StartCoroutine( Disable( GetComponent<TweenScale>().duration ) );
		HandleCredentialChanges();	
	}

    IEnumerator Disable(  float duration )
    {
        yield return new WaitForSeconds( duration );
        DisplayButtons();       	
    }

    

    public void OpenTutoTS()
    {
        // Close is called by name after 0.1 seconds, while the tutorial tweens start right away.
        Invoke("Close", 0.1f);
        FindObjectOfType<FadeBars>().PlayTweenForward();

        for ( int i = 0; i < tweensToBootTutoTS.Length; i++ )
        {
            UITweener tween = tweensToBootTutoTS[i];            

            // Only the first tween has the bootParams tweens chained to its finish and is
            // activated; the others are just played.
            if ( i == 0 )
            {
                for ( int j = 0; j < bootParams.Length; j++ )
                {                    
                    EventDelegate.Add( tween.onFinished, new EventDelegate( bootParams[j], "PlayForward" ) );
                }                
                tween.gameObject.SetActive( true );
            }
            
            tween.PlayForward();
        }
    }

    public void CloseTutoTS()
    {
        for ( int i = 0; i < tweensToBootTutoTS.Length; i++ )
        {
            UITweener tween = tweensToBootTutoTS[i];
            
				
			if(i == 0)
			{
				for ( int j = 0; j < bootParams.Length; j++ )
				{                    
					// This clears the first tween's onFinished, which removes the bootParams chain
					// added in OpenTutoTS.
					tween.onFinished.Clear();
				}                
				
				// Child tweens outside the array are reset, so the next OpenTutoTS plays them from
				// the start.
				foreach(UITweener child in tween.GetComponentsInChildren<UITweener>())
				{
					
					if(!System.Linq.Enumerable.Contains(tweensToBootTutoTS, child))
					{
						child.ResetToBeginning();
					}
				}
				// The first tween's object is deactivated from MainRouter once its reverse
				// duration has passed.
				MainRouter.Instance.StartCoroutine(DisableTutoTS( tween.duration, tween.gameObject ));
			}
			
            tween.PlayReverse();
        }
		
		// The bars are reversed only when no popup is currently recorded as open.
		if(API_AM_Info._currentPopup == null)
		MainRouter.Bars.PlayTweenReverse(false);
    }

    IEnumerator DisableTutoTS( float duration, GameObject obj )
    {
        yield return new WaitForSeconds( duration );
        obj.SetActive( false );
    }

    
}
