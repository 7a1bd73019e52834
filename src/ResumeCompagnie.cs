/*
 * Shows the header of the player's airline (director name, stars, alliance badge) and keeps some
 * of its values in shared static fields. On enable it subscribes to the airline-info answer and
 * requests it, passing the time of the last startup notification stored in PlayerPrefs, or the
 * server's real-world time when none is stored; it also asks whether sponsorship is available and
 * starts a maintenance check. The same request is sent again whenever the app comes back from
 * pause. Each accepted answer updates the header and API_AM_Info, and it may open the startup
 * notification unless the previous scene was "Valises" or a caller has cleared
 * shouldDisplayPopupThisTime.
 */
using UnityEngine;
using System.Collections;
using System;

public class ResumeCompagnie : MonoBehaviour {

	public GameObject starRoot;
	public UILabel companyLabel;

	public static bool loaded = false;
	public bool isFirstPlay;
	public static DateTime createdAt = new DateTime();

	public static string DirectorName;
	public static bool shouldDisplayPopupThisTime = true;

	public GameObject allianceObj;

	public EnableSponsorship enableSponsorship;

	APIJSON.AIRLINE.Airline nodeTemp;

	void OnEnable()
	{
		// Removing the handler before adding it keeps a re-enabled object from handling each
		// answer twice.
		AM.API.Airline.OnAirlineInfoRequestFinished -= HandleOnAirlineInfoRequestFinished;
		AM.API.Airline.OnAirlineInfoRequestFinished += HandleOnAirlineInfoRequestFinished;
		if(!PlayerPrefs.HasKey("lastStartupNotifDisplayed"))
		{
			AM.API.Airline.RequestAirlineInfos(API_AM_Info._id_player, AMTools.TimeStamp((DateTime?)APIJSON.USER.AuthenticatedUser.Instance.GetIrlDateTime()).ToString());
		}
		else
		{
			AM.API.Airline.RequestAirlineInfos(API_AM_Info._id_player, AMTools.TimeStamp((DateTime?)DateTime.Parse(PlayerPrefs.GetString("lastStartupNotifDisplayed"))).ToString());
		}
		AM.API.Account.OnSponsorshipAvailable += HandleOnRequestSponsorshipAvailableFinished;
		AM.API.Account.RequestSponsorshipAvailable();

		StartCoroutine(FakeMaintenance());
	}

	void HandleOnRequestSponsorshipAvailableFinished (APIJSON.ACCOUNT.SPONSORSHIP.SponsorAvailability availability)
	{
		// Any value other than the available code disables sponsorship, including an unknown one.
		if(availability.p == API_AM_Info.SPONSORSHIP_AVAILABLE){
			enableSponsorship.Enable();
		}else if(availability.p == API_AM_Info.SPONSORSHIP_UNAVAILABLE){
			enableSponsorship.Disable();
		}else{
			enableSponsorship.Disable();
		}
	}

	void OnApplicationPause(bool pauseStatus)
	{
		if(!pauseStatus)
		{
			if(!PlayerPrefs.HasKey("lastStartupNotifDisplayed"))
			{
				// On resume without a stored date, null is sent in place of the server time that
				// OnEnable uses.
				AM.API.Airline.RequestAirlineInfos(API_AM_Info._id_player, null);
			}
			else
			{
				AM.API.Airline.RequestAirlineInfos(API_AM_Info._id_player, AMTools.TimeStamp((DateTime?)DateTime.Parse(PlayerPrefs.GetString("lastStartupNotifDisplayed"))).ToString());
			}
		}
	}

	void OnDestroy()
	{
		AM.API.Airline.OnAirlineInfoRequestFinished -= HandleOnAirlineInfoRequestFinished;
	}

	private void HandleOnAirlineInfoRequestFinished(APIJSON.AIRLINE.Airline node)
	{
		Debug.Log("Test");
        // While the "Company Infos" popup is loaded, answers are ignored entirely: nothing is
        // updated and shouldDisplayPopupThisTime keeps its value.
        if (AMPopupManager.instance.GetLoadedPopup("Company Infos") != null)
        {
            Debug.Log("Pouet");
            return;
        }
		if (node.status == 0 || node.profile.id != API_AM_Info._id_player) return;   // another airline's answer, or a refusal (AirlineInfo's rule)
		AM.API.Agenda.RequestEndedAgendaEvents();
		nodeTemp = node;
		ClockUpdater.Instance.SetDate(node.GetInGameDateTime());
		// A missing alliance and an alliance id of -1 both mean no alliance: -1 is stored and the
		// alliance badge is hidden.
		if(node.profile.alliance == null)
		{
			API_AM_Info._id_alliance = -1;
			allianceObj.SetActive(false);
		}else if(node.profile.alliance.id == -1){
			API_AM_Info._id_alliance = -1;
			allianceObj.SetActive(false);
		}else{
			API_AM_Info._id_alliance = node.profile.alliance.id;
			allianceObj.SetActive(true);
		}
		DirectorName = node.profile.pseudo;
		companyLabel.text = DirectorName;
		CalculateStars(node.profile.stars);

		API_AM_Info.NbStars = node.profile.stars;
		API_AM_Info.HasCargo = node.profile.hasCargo;

		loaded = true;
		if(API_AM_Info._isInTuto){
			isFirstPlay = true;
		}else{
			isFirstPlay = false;
		}
		if(!isFirstPlay)
		{
			// The money popup is skipped for the tutorial and when the scene was loaded with
			// "from" set to "Valises".
			if(SceneLoader.LoadingParameters["from"] == null || SceneLoader.LoadingParameters["from"] != "Valises"){
				if(shouldDisplayPopupThisTime){
					Debug.Log("Open Money Popup");
					OpenMoneyPopup(node);
				}
			}
		}

		// Reset after every accepted answer, so a caller that sets it to false suppresses only the
		// next popup.
		shouldDisplayPopupThisTime = true;
	}

	void CalculateStars(int currentStars)
	{
		// Star children with an index below the star count are shown; with 5 children and 3 stars,
		// children 0 to 2 are on and 3 to 4 are off.
		for(int i = 0; i < starRoot.transform.childCount; i++)
		{
			Transform child = starRoot.transform.GetChild(i);
			if(i < currentStars)
			{
				child.gameObject.SetActive(true);
			}
			else
			{
				child.gameObject.SetActive(false);
			}
		}
	}

	void OpenMoneyPopup(APIJSON.AIRLINE.Airline node)
	{
		// The startup notification opens only when no popup is open, but the structural profit is
		// stored either way.
		if(AMPopupManager.instance.popupOpenList.Count <= 0)
			MainRouter.StartupNotif.OpenNotif(node);

		API_AM_Info._tsActuelle = node.profile.structuralProfit;
	}   

	/// <summary>
	/// Sets API_AM_Info.fakeMaintenance from a request that carries the app's version code: a
	/// network error sets it to true, a "maintenance" value equal to the expected token sets it to
	/// false, and any other value sets it to true.
	/// </summary>
	IEnumerator FakeMaintenance()
	{
		string url = "https://central.example/check_app.php?system=android&version=" + API_AM_Info.VERSION_CODE;
	  
		using(WWW www = new WWW(url)) 
		{
			yield return www;

			if ( string.IsNullOrEmpty( www.error ) )
			{
				var node = SimpleJSON.JSON.Parse(www.text);

				if(node["maintenance"] == null)
					API_AM_Info.fakeMaintenance = true;
				
				if(node["maintenance"].Value == "MAINTENANCE_TOKEN_PLACEHOLDER"){
					API_AM_Info.fakeMaintenance = false;
				}else{
					API_AM_Info.fakeMaintenance = true;
				}

			}
			else
			{
				API_AM_Info.fakeMaintenance = true;
			}
		}
	}
}
