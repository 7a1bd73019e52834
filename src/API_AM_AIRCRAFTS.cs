/*
 * A Unity component that sends the game's aircraft requests and raises a C# event with each parsed
 * answer. Most requests take one path: a public method starts a coroutine that waits for
 * AM.API.Network.CheckInternet. When API_AM_Info.internetReachable is set, the coroutine builds
 * the URL through AM.API.User.CheckAccessToken and creates an API_Request with a delegate. The
 * delegate parses JsonUtility output, raises the event and times the call with AM.SendEvent. On
 * failure, if the answer is unauthorized, it refreshes the token and repeats the request. The full
 * fleet list alone fetches extra pages in parallel and counts them.
 */
using System.Collections;
using System.Collections.Generic;
using APIJSON.AIRCRAFTS;
using UnityEngine;
using APIJSON.FLIGHT.FLIGHT_DETAIL_1_17;
using APIJSON;
using UnityEngine.Networking;

public class API_AM_AIRCRAFTS : MonoBehaviour
{
    //tampon
    float requestStartAircrafts;
    /// <summary>
    /// Each requestStart field holds Time.time from when its kind of request began, and the
    /// matching delegate reads it to time the call. requestStartDetailAircraft is shared by the
    /// detail, buying-list, buy and rent requests, so overlapping ones are timed from the latest
    /// start.
    /// </summary>
    float requestStartDetailAircraft;
    float requestStartModels;
    float requestStartSell;
    float requestStartReconfig;
    float requestStartFlights;
    float requestStartRent;
    float requestStartCurrentFlight;

    /// <summary>
    /// The paged and full fleet requests keep their API_Request here so a new call can abort the
    /// pending one. During the page fan-out each page request replaces it, so it then holds the
    /// last one. Other requests keep no handle.
    /// </summary>
    API_Request aircraftRequest;

    /// <summary>
    /// Cuts the URL just after the first "access_token=", so the log shows the address without the
    /// token value. A null or empty URL, or one without that marker, is returned unchanged.
    /// Example: ".../aircraft/5?access_token=XYZ" is logged as ".../aircraft/5?access_token=".
    /// </summary>
    private static string HideToken(string url)
    {
        if (string.IsNullOrEmpty(url))
            return url;
        int index = url.IndexOf("access_token=");
        return index < 0 ? url : url.Substring(0, index + "access_token=".Length);
    }


#region AircraftsPage

    public delegate void OnAircraftsFinishedHandler(AircraftsListResult aircraftsListResult);

    /// <summary>
    /// The paged list and the full list both raise this one event, so handlers cannot tell which of
    /// them answered.
    /// </summary>
    public event OnAircraftsFinishedHandler OnAircraftsRequestFinished;

    /// <summary>
    /// Raises the event only when it has subscribers; each helper of this kind below makes the same
    /// check.
    /// </summary>
    private void AircraftsRequestFinished(AircraftsListResult aircraftsListResult)
    {
        if (OnAircraftsRequestFinished != null)
            OnAircraftsRequestFinished(aircraftsListResult);
    }

    /// <summary>
    /// Recupere la liste des avions pour un page specifique !
    /// </summary>
    IEnumerator RequestAircraftsRoutine(int hubID=-1, string type = "all", int page = 1, string orderby = "nameAsc", string rental="false")
    {
        // Timing starts before the connectivity check, so the duration sent by the delegate
        // includes it; every coroutine routine here does the same.
        requestStartAircrafts = Time.time;

		yield return AM.API.Network.CheckInternet();
        // With no connection the coroutine ends without sending, so no event, failure report or
        // retry follows.
        if (API_AM_Info.internetReachable)
        {
            string url = string.Empty;
            // Only a hubID above 0 adds the hubId filter here, so 0 and -1 both list every hub.
            // The full-list routine instead filters on any value other than -1.
            if(hubID>0)
                url = AM.API.User.CheckAccessToken(API_AM_Info.BASE_URL + "/" + API_AM_Info._id_player + "/aircrafts/" + page + "?type=" + type + "&sort=" + orderby + "&rental="+rental+"&hubId="+hubID+"&access_token=");
            else
                url = AM.API.User.CheckAccessToken(API_AM_Info.BASE_URL + "/" + API_AM_Info._id_player + "/aircrafts/" + page + "?type=" + type + "&sort=" + orderby+ "&rental=" + rental +"&access_token=");
            
			Debug.Log(HideToken(url));

            // The arguments are boxed into the Hashtable so the delegate can resend the same page
            // after a token refresh; the retry unboxes them with casts to the same types.
            Hashtable passingParams = new Hashtable();
            passingParams.Add("hubID",hubID);
            passingParams.Add("type", type);
            passingParams.Add("page",page);
            passingParams.Add("orderby",orderby);
            passingParams.Add("rental", rental);
            aircraftRequest = new API_Request(UnityWebRequest.Get(url), this, RequestAircraftsDelegate, passingParams);
		}
    }

    /// <summary>
    /// Handles the paged answer: it parses, raises the event and times the call. On failure it
    /// reports the error and, if unauthorized, resends the same page after a refresh.
    /// </summary>
    private void RequestAircraftsDelegate(API_Response response, Hashtable passedParams)
    {
        if(response.state == API_Response.State.success)
        {
            // Whitespace around the body is trimmed before parsing; the other delegates parse the
            // text as received.
            AircraftsListResult tAircraftsList = JsonUtility.FromJson<AircraftsListResult>(response.responseMessage.Trim());
            AircraftsRequestFinished(tAircraftsList);

            // The paged list is timed as AircraftsPaginated and the full list as Aircrafts.
            AM.SendEvent("AircraftsPaginated", Time.time - requestStartAircrafts);
        }
        else
        {
            AM.RequestFailed("Aircrafts", response.responseMessage);
            if (response.isUnauthorized())
            {
                // The retry goes through RequestAircrafts, so it also aborts whatever request
                // aircraftRequest holds at that moment.
                AM.API.User.Refresh(() => RequestAircrafts((int)passedParams["hubID"], (string)passedParams["type"], (int)passedParams["page"], (string)passedParams["orderby"],(string)passedParams["rental"]));
            }
        }
    }


    /// <summary>
    /// fonction qui appel RequestAircrafts avec les bons parametre ! permet aussi de ne pas envoyer la WS si il n'y a pas de connection internet.
    /// </summary>
    public void RequestAircrafts(int hubID = -1, string type = "all", int page = 1, string orderby = "nameAsc", string rental = "false")
    {
            // The pending request is aborted and cleared before the new coroutine starts, so quick
            // page or filter changes leave only the latest paged request in this field.
            if (aircraftRequest != null)
            {
                aircraftRequest.Abort();
                aircraftRequest = null;
            }
            StartCoroutine(RequestAircraftsRoutine(hubID, type, page, orderby, rental));
    }

#endregion


    /// <summary>
    /// recupere la liste des avions complete.
    /// </summary>
    IEnumerator RequestAllAircraftsRoutine(int hubID = -1, string type = "all")
    {
        // Shares requestStartAircrafts with the paged list, so starting one while the other is
        // pending changes the other's timing.
        requestStartAircrafts = Time.time;

        yield return AM.API.Network.CheckInternet();
        if (API_AM_Info.internetReachable)
        {
            string url;
            // Here any hubID other than -1 adds the hubId filter. Only page 1 is asked for, and
            // the delegate fetches the rest.
            if (hubID == -1)
                url = AM.API.User.CheckAccessToken(API_AM_Info.BASE_URL + "/" + API_AM_Info._id_player + "/aircrafts/1?type=" + type + "&access_token=");
            else
                url = AM.API.User.CheckAccessToken(API_AM_Info.BASE_URL + "/" + API_AM_Info._id_player + "/aircrafts/1?type=" + type + "&hubId="+hubID +"&access_token=");
            Debug.Log(HideToken(url));

            Hashtable passingParams = new Hashtable();
            passingParams.Add("hubID", hubID);
            passingParams.Add("type",type);
            aircraftRequest = new API_Request(UnityWebRequest.Get(url), this, AllAircraftDelegate, passingParams);
        }
    }

    /// <summary>
    /// fonction qui appel RequestAircrafts avec les bons parametre ! permet aussi de ne pas envoyer la WS si il n'y a pas de connection internet.
    /// </summary>
    public void RequestAllAircrafts(int hubID = -1, string type = "all")
    {
        // The field is not cleared here; it is replaced once the internet check passes and the
        // first page is sent.
        if (aircraftRequest != null)
            aircraftRequest.Abort();
        StartCoroutine(RequestAllAircraftsRoutine(hubID, type));
    }

    /// <summary>
    /// Handles the first page of the full list and launches the requests for the other pages; the
    /// event waits until all of them are counted.
    /// </summary>
    void AllAircraftDelegate(API_Response response, Hashtable passedParams)
    {
        if (response.state == API_Response.State.success)
        {
            AircraftsListResult tAircraftsList = JsonUtility.FromJson<AircraftsListResult>(response.responseMessage);

            // passing is shared by every later page request. Each one reads the hub filter from it
            // and appends its aircraft to the same AircraftsListResult, which is the object the
            // event finally receives.
            Hashtable passing = new Hashtable();
            passing.Add("hubID", passedParams["hubID"]);
            passing.Add("aircraftPage", tAircraftsList);

            // pageCount from the first answer decides how many further pages are requested.
            int nbOfPages = tAircraftsList.paging.pageCount;


            // Starts from every first-page aircraft and removes those of other hubs when a hub
            // filter of 0 or more is given. With hubID 3 and aircraft in hubs 3, 5 and 3, two
            // remain. Each aircraft then needs a non-null hub.
            List<AircraftProfile> noDuplicated = new List<AircraftProfile>(tAircraftsList.aircrafts);

            for (int j = 0; j < tAircraftsList.aircrafts.Length; j++)
            {
                if ((int)passedParams["hubID"] > -1)
                {
                    if ((int)passedParams["hubID"] != tAircraftsList.aircrafts[j].hub.id)
                    {
                        noDuplicated.Remove(tAircraftsList.aircrafts[j]);
                    }
                }
            }

            // With one page, or a pageCount of 0, nothing more is fetched and the wait below ends
            // at once.
            if (nbOfPages > 1)
            {
                ///lance les requete arian en parallele !
                nbAircraftPageLoaded = 1;

                // The counter starts at 1 for the page already held, and pages 2 to pageCount are
                // requested at once. Each sub-delegate adds one whether its request succeeds or
                // fails, so the count reaches pageCount when every answer is in. Example:
                // pageCount 4 sends pages 2, 3 and 4 and waits for the count to go from 1 to 4.
                for (int i = 2; i <= nbOfPages; i++)
                {
                    
                        
                        string url;
                        if ((int)passedParams["hubID"] == -1)
                            url = AM.API.User.CheckAccessToken(API_AM_Info.BASE_URL + "/" + API_AM_Info._id_player + "/aircrafts/" + i + "?type=" + passedParams["type"] + "&access_token=");
                        else
                            url = AM.API.User.CheckAccessToken(API_AM_Info.BASE_URL + "/" + API_AM_Info._id_player + "/aircrafts/" + i + "?type=" + passedParams["type"] +"&hubId=" + (int)passedParams["hubID"] + "&access_token=");
                        Debug.Log(HideToken(url));
                        aircraftRequest = new API_Request(UnityWebRequest.Get(url), this, AllAircraftSubDelegate, passing);
                    
                }
            }
            // The filtered first page is written back before waiting, so later pages append after
            // it. They append in the order their answers arrive, not in page order.
            tAircraftsList.aircrafts = noDuplicated.ToArray();
            // This is started for a single page too; the loop condition is then false and the
            // event is raised during this call.
            StartCoroutine(WaitBeforeAllAircraftFinished(nbOfPages, tAircraftsList));
        }
        else
        {
            Debug.Log("Error in RequestAircraftsRoutine :" + response.responseMessage);
            AM.RequestFailed("Aircrafts", response.responseMessage);
            if (response.isUnauthorized())
            {
                // Retries the whole list, first page included, after the token refresh.
                AM.API.User.Refresh(() => RequestAllAircrafts((int)passedParams["hubID"], (string)passedParams["type"]));
            }
        }
    }


    /// <summary>
    /// Counts the pages answered for the running full-list request. AllAircraftDelegate sets it,
    /// AllAircraftSubDelegate raises it and WaitBeforeAllAircraftFinished reads it. A second
    /// full-list request with several pages sets it back to 1, and both waits then read the same
    /// count.
    /// </summary>
    int nbAircraftPageLoaded;

    /// <summary>
    /// Waits until every page has been counted, then hands the merged list to handlers and times
    /// the whole fetch from the first request.
    /// </summary>
    IEnumerator WaitBeforeAllAircraftFinished(int nbpages, AircraftsListResult aircraftsPage)
    {
        // Checks once per frame. A failed page also counts, so the wait ends even when some pages
        // are missing from the result.
        while (nbAircraftPageLoaded < nbpages && nbpages > 1)
        {
            yield return null;
        }

        // Raises the same event as the paged list, with the merged aircraft and the first page's
        // paging data.
        AircraftsRequestFinished(aircraftsPage);
        AM.SendEvent("Aircrafts", Time.time - requestStartAircrafts);
    }

    /// <summary>
    /// Handles one further page: filters it by hub and appends it to the list object carried in
    /// passedParams.
    /// </summary>
    void AllAircraftSubDelegate(API_Response response, Hashtable passedParams)
    {
        // A failed page counts as answered so the wait is not held up. Its aircraft are missing
        // and it is not retried, even when unauthorized.
        if (response.state != API_Response.State.success)
        {
            AM.RequestFailed("Aircrafts", response.responseMessage);
            nbAircraftPageLoaded++;
            return;
        }
        AircraftsListResult tAircraftsList = JsonUtility.FromJson<AircraftsListResult>(response.responseMessage);
        List<AircraftProfile> noDuplicated = new List<AircraftProfile>();

        // Keeps every aircraft when hubID is -1 or below and only those of that hub otherwise, the
        // same rule as for the first page.
        for (int j = 0; j < tAircraftsList.aircrafts.Length; j++)
        {
            if ((int)passedParams["hubID"] > -1)
            {
                if ((int)passedParams["hubID"] == tAircraftsList.aircrafts[j].hub.id)
                {
                    noDuplicated.Add(tAircraftsList.aircrafts[j]);
                }
            }
            else
            {
                noDuplicated.Add(tAircraftsList.aircrafts[j]);
            }
        }
        ((AircraftsListResult)passedParams["aircraftPage"]).aircrafts = AMTools.ConcatenateArray<AircraftProfile>(((AircraftsListResult)passedParams["aircraftPage"]).aircrafts, noDuplicated.ToArray());
        
        // Counted only after the append, so when the wait sees the final count the list already
        // holds this page.
        nbAircraftPageLoaded++;
    }

    #region DetailAircraft

    public delegate void OnDetailAircraftFinishedHandler(AircraftId aircraftId);
    public event OnDetailAircraftFinishedHandler OnDetailAircraftRequestFinished;

    private void DetailAircraftFinished(AircraftId aircraftId)
    {
        if (OnDetailAircraftRequestFinished != null)
            OnDetailAircraftRequestFinished(aircraftId);
    }

    /// <summary>
    /// Recupere le detail d'un avion
    /// </summary>
    IEnumerator RequestAircraftDetailRoutine(int id)
    {
        requestStartDetailAircraft = Time.time;

		yield return AM.API.Network.CheckInternet();
		if (API_AM_Info.internetReachable)
        {
            string url = AM.API.User.CheckAccessToken(API_AM_Info.BASE_URL + "/" + API_AM_Info._id_player + "/aircraft/" + id + "?access_token=");
			Debug.Log(HideToken(url));

            Hashtable passingParams = new Hashtable();
            passingParams.Add("id", id);
			// The detail request keeps no handle, so it cannot be aborted and repeated calls run
			// side by side; the same holds for the requests below.
			API_Request request = new API_Request(UnityWebRequest.Get(url), this, AircraftDetailDelegate, passingParams);
		}
    }

    void AircraftDetailDelegate(API_Response response, Hashtable passedParams)
    {
        if (response.state == API_Response.State.success)
        {
            AircraftId tAircraftId = JsonUtility.FromJson<AircraftId>(response.responseMessage);
            // The profile is stored in API_AM_Info.currentPlaneInPlanning before the event, so
            // handlers can read it from there.
            API_AM_Info.currentPlaneInPlanning = tAircraftId.profile;
            DetailAircraftFinished(tAircraftId);

            AM.SendEvent("AicraftDetail", Time.time - requestStartDetailAircraft);
        }
        else
        {
            Debug.Log("Error in RequestAircraftDetailRoutine :" + response.responseMessage);
            AM.RequestFailed("AicraftDetail", response.responseMessage);
            if (response.isUnauthorized())
            {
                AM.API.User.Refresh(() => RequestDetailAircraft((int)passedParams["id"]));
            }
        }
    }


    /// <summary>
    /// fonction qui appel RequestdetailAircrafts avec les bons parametre ! permet aussi de ne pas envoyer la WS si il n'y a pas de connection internet.
    /// </summary>
    public void RequestDetailAircraft(int id)
    {
		StartCoroutine(RequestAircraftDetailRoutine(id));
    }

    #endregion


    #region BUY AIRCRAFT

    public delegate void OnAircraftBuyingListFinishedHandler(AircraftBuyList aircraftBuyList);
    public event OnAircraftBuyingListFinishedHandler OnAircraftBuyingListRequestFinished;

    private void AircraftBuyingListFinished(AircraftBuyList aircraftBuyList)
    {
        if (OnAircraftBuyingListRequestFinished != null)
            OnAircraftBuyingListRequestFinished(aircraftBuyList);
    }

    IEnumerator RequestAircraftBuyingListRoutine(string category)
    {
        requestStartDetailAircraft = Time.time;

        yield return AM.API.Network.CheckInternet();
        if (API_AM_Info.internetReachable)
        {
            string url = AM.API.User.CheckAccessToken(API_AM_Info.BASE_URL + "/" + API_AM_Info._id_player + "/aircraft/buy/list/" + category + "?access_token=");
            Debug.Log(HideToken(url));
            Hashtable passingParams = new Hashtable();
            passingParams.Add("category", category);
            API_Request request = new API_Request(UnityWebRequest.Get(url), this, AircraftBuyingListDelegate, passingParams);
        }
    }

    void AircraftBuyingListDelegate(API_Response response, Hashtable passedParams)
    {
        if (response.state == API_Response.State.success)
        {
            Debug.Log(response.responseMessage);
            AircraftBuyList tAircraftBuyings = JsonUtility.FromJson<AircraftBuyList>(response.responseMessage);
            AircraftBuyingListFinished(tAircraftBuyings);

            AM.SendEvent("AicraftBuyingList", Time.time - requestStartDetailAircraft);
        }
        else
        {
            Debug.Log("Error in RequestAircraftBuyingListRoutine:" + response.responseMessage);
            AM.RequestFailed("AicraftBuyingList", response.responseMessage);
            if (response.isUnauthorized())
            {
                // The category is read back with ToString, not a cast, before the retry.
                AM.API.User.Refresh(() => RequestAircraftBuyingList(passedParams["category"].ToString()));
            }
        }
    }


    public void RequestAircraftBuyingList(string category)
    {
            StartCoroutine(RequestAircraftBuyingListRoutine(category));
    }

    #endregion


    public delegate void OnBuyAircraftFinishedHandler(BoughtAircraft boughtAircraft);
    public event OnBuyAircraftFinishedHandler OnBuyAircraftRequestFinished;

    private void BuyAircraftFinished(BoughtAircraft boughtAircraft)
    {
        if (OnBuyAircraftRequestFinished != null)
            OnBuyAircraftRequestFinished(boughtAircraft);
    }

    IEnumerator RequestBuyAircraftRoutine(int category, int quantity, string name, int[] values, int hubId, int skinId = -1)
    {
        requestStartDetailAircraft = Time.time;

		yield return AM.API.Network.CheckInternet();
        if (API_AM_Info.internetReachable)
        {
            string url = AM.API.User.CheckAccessToken(API_AM_Info.BASE_URL + "/" + API_AM_Info._id_player + "/aircraft/buy?access_token=");
			Debug.Log(HideToken(url));

            // A null or empty name is sent as "default", and the retry data keep that value.
            if (string.IsNullOrEmpty(name))
            {
                name = "default";
            }

            // The hash is both the POST form and the retry data. values must hold at least four
            // entries, in the order economy seats, business seats, first seats, payload.
            Hashtable hash = new Hashtable();
            // The category argument goes out under the aircraftId key, which the retry reads back.
            hash.Add("aircraftId", category);
            hash.Add("quantity", quantity);
			hash.Add("name", name);
			hash.Add("seatsEco", values[0]);
			hash.Add("seatsBus", values[1]);
			hash.Add("seatsFirst", values[2]);
			hash.Add("payload", values[3]);
            hash.Add("hubId", hubId);
            // A negative skinId, including the default -1, leaves the skin out of the form.
            if (skinId >= 0) hash.Add("skinId", skinId);

			// AM.CreateFormLegacy builds the posted form from the Hashtable. The same Hashtable
			// reaches the delegate, which passes it to AM.RequestFailed on failure.
			API_Request request = new API_Request(UnityWebRequest.Post(url, AM.CreateFormLegacy(hash)), this, BuyAircraftDelegate,hash);
		}
    }

    void BuyAircraftDelegate(API_Response response, Hashtable passedParams)
    {
        if (response.state == API_Response.State.success)
        {
            Debug.Log("RESPONSE BUY:" + response.responseMessage);
            BoughtAircraft tBoughtAircraft = JsonUtility.FromJson<BoughtAircraft>(response.responseMessage);
            BuyAircraftFinished(tBoughtAircraft);

            AM.SendEvent("BuyAircraft", Time.time - requestStartDetailAircraft);
        }
        else
        {
            Debug.Log("Error in RequestBuyAircraftRoutine:" + response.responseMessage);
            AM.RequestFailed("BuyAircraft", response.responseMessage, passedParams);
            if (response.isUnauthorized())
            {
                // The retry rebuilds values from the form in the same order the routine read them.
                int[] values = new int[4];
                values[0] = (int)passedParams["seatsEco"];
                values[1] = (int)passedParams["seatsBus"];
                values[2] = (int)passedParams["seatsFirst"];
                values[3] = (int)passedParams["payload"];

                AM.API.User.Refresh(() => RequestBuyAircraft((int)passedParams["aircraftId"],(int)passedParams["quantity"],
                    (string)passedParams["name"], values, (int)passedParams["hubId"]));
            }
        }
    }


    /// <summary>
    /// Buys without a skin: the routine's skinId default of -1 leaves it out of the form.
    /// </summary>
    public void RequestBuyAircraft(int category, int quantity, string name, int[] values, int hubId)
    {
            StartCoroutine(RequestBuyAircraftRoutine(category, quantity, name, values, hubId));
    }

    // The newer purchase form: the livery that the new aircraft wears
    public void RequestBuyAircraft(int category, int quantity, string name, int[] values, int hubId, int skinId)
    {
            StartCoroutine(RequestBuyAircraftRoutine(category, quantity, name, values, hubId, skinId));
    }


    public delegate void OnRentAircraftFinishedHandler(RentedAircraft rentedAircraft);
    public event OnRentAircraftFinishedHandler OnRentAircraftRequestFinished;

    private void RentAircraftFinished(RentedAircraft rentedAircraft)
    {
        if (OnRentAircraftRequestFinished != null)
            OnRentAircraftRequestFinished(rentedAircraft);
    }

    IEnumerator RequestRentAircraftRoutine(int aircraftRetailerOfferId, string name, int weeks, int hubId)
    {
        requestStartDetailAircraft = Time.time;

		yield return AM.API.Network.CheckInternet();
		if (API_AM_Info.internetReachable)
        {
            string url = AM.API.User.CheckAccessToken(API_AM_Info.BASE_URL + "/" + API_AM_Info._id_player + "/aircraft/rent?access_token=");
			Debug.Log(HideToken(url));

            if (string.IsNullOrEmpty(name))
            {
                name = "default";
            }

            // As with a purchase, one Hashtable serves as both the form and the retry data.
            Hashtable hash = new Hashtable();
			hash.Add("aircraftRetailerOfferId", aircraftRetailerOfferId);
			hash.Add("name",name);
			hash.Add("weeks", weeks);
            hash.Add("hubId", hubId);

			API_Request request = new API_Request(UnityWebRequest.Post(url, AM.CreateFormLegacy(hash)), this, RentAircraftDelegate,hash);
		}
    }

    void RentAircraftDelegate(API_Response response, Hashtable passedParams)
    {
        if (response.state == API_Response.State.success)
        {

            RentedAircraft tRentedAircraft = JsonUtility.FromJson<RentedAircraft>(response.responseMessage);
            RentAircraftFinished(tRentedAircraft);

            AM.SendEvent("RentAircraft", Time.time - requestStartDetailAircraft);
        }
        else
        {
            Debug.Log("Error in RequestBuyAircraftRoutine:" + response.responseMessage);
            AM.RequestFailed("RentAircraft", response.responseMessage, passedParams);
            if (response.isUnauthorized())
            {
                AM.API.User.Refresh(() => RequestRentAircraft((int)passedParams["aircraftRetailerOfferId"],
                    (string)passedParams["name"], (int)passedParams["weeks"], (int)passedParams["hubId"]));
            }
        }
    }


    public void RequestRentAircraft(int aircraftRetailerOfferId, string name, int weeks, int hubId)
    {
            StartCoroutine(RequestRentAircraftRoutine(aircraftRetailerOfferId, name, weeks, hubId));
    }


    public delegate void OnSellAircraftFinishedHandler(SoldAircraft soldAircraft);
    public event OnSellAircraftFinishedHandler OnSellAircraftRequestFinished;

    private void SellAircraftFinished(SoldAircraft soldAircraft)
    {
        if (OnSellAircraftRequestFinished != null)
            OnSellAircraftRequestFinished(soldAircraft);
    }

    IEnumerator RequestSellAircraftRoutine(int category)
    {
        requestStartSell = Time.time;

		yield return AM.API.Network.CheckInternet();
		if (API_AM_Info.internetReachable)
        {
            // One endpoint, sellOrStopRent, serves both selling and ending a rental; the client
            // sends only the aircraft id.
            string url = AM.API.User.CheckAccessToken(API_AM_Info.BASE_URL + "/" + API_AM_Info._id_player + "/aircraft/sellOrStopRent?access_token=");
			Debug.Log(HideToken(url));

            Hashtable hash = new Hashtable();
            // The parameter named category carries the aircraft id here, and the retry reads it
            // back from this key.
            hash.Add("aircraftId", category);

			API_Request request = new API_Request(UnityWebRequest.Post(url, AM.CreateFormLegacy(hash)), this, SellAircraftDelegate,hash);
		}
    }

    void SellAircraftDelegate(API_Response response,Hashtable passedParams)
    {
        if (response.state == API_Response.State.success)
        {
            SoldAircraft tSoldAircraft = JsonUtility.FromJson<SoldAircraft>(response.responseMessage);
            SellAircraftFinished(tSoldAircraft);

            AM.SendEvent("SellAircraft", Time.time - requestStartSell);
        }
        else
        {
            Debug.Log("Error in RequestSellAircraftRoutine:" + response.responseMessage);
            AM.RequestFailed("SellAircraft", response.responseMessage,passedParams);
            if (response.isUnauthorized())
            {
                AM.API.User.Refresh(() => RequestSellAircraft((int)passedParams["aircraftId"]));
            }
        }
    }


    public void RequestSellAircraft(int category)
    {
            StartCoroutine(RequestSellAircraftRoutine(category));
    }

    #region MODEL

    public delegate void OnAircraftModelsRequestedHandler(ModelList modelList);
    public event OnAircraftModelsRequestedHandler OnAircraftModelsRequested;

    private void AicraftModelsRequested(ModelList modelList)
    {
        if (OnAircraftModelsRequested != null)
            OnAircraftModelsRequested(modelList);
    }

    IEnumerator RequestModelsRoutine()
    {
        requestStartModels = Time.time;

        yield return AM.API.Network.CheckInternet();
        if (API_AM_Info.internetReachable)
        {
            string url = AM.API.User.CheckAccessToken(API_AM_Info.BASE_URL + "/" + API_AM_Info._id_player + "/aircraft/model?access_token=");
            Debug.Log(HideToken(url));

            // Sent without a Hashtable, since the retry needs no arguments.
            API_Request request = new API_Request(UnityWebRequest.Get(url), this,ModelsDelegate);
        }
    }

    void ModelsDelegate(API_Response response,Hashtable passedParams)
    {
        if (response.state == API_Response.State.success)
        {
            ModelList tModelLists = JsonUtility.FromJson<ModelList>(response.responseMessage);
            AicraftModelsRequested(tModelLists);

            AM.SendEvent("AircraftModel", Time.time - requestStartModels);
        }
        else
        {
            Debug.Log("Error in RequestModelsRoutine:" + response.responseMessage);
            AM.RequestFailed("AicraftModel", response.responseMessage);
            if (response.isUnauthorized())
            {
                AM.API.User.Refresh(() => RequestModels());
            }
        }
    }

    public void RequestModels()
    {
        StartCoroutine(RequestModelsRoutine());
    }

    #endregion

    #region RECONFIG

    public delegate void OnAircraftReconfigHandler(ReconfiguratedAircraft reconfiguratedAircraft);
    public event OnAircraftReconfigHandler OnAircraftReconfig;

    private void AircraftReconfigured(ReconfiguratedAircraft reconfiguratedAircraft)
    {
        if (OnAircraftReconfig != null)
            OnAircraftReconfig(reconfiguratedAircraft);
    }

    /// <summary>
    /// Every value is a string sent as given; nothing here checks that the seat counts are numbers
    /// or fit the aircraft.
    /// </summary>
    IEnumerator RequestReconfigRoutine(string aircraftID, string name, string seatsEco, string seatsBus, string seatsFirst, string payload)
    {
        requestStartReconfig = Time.time;

		yield return AM.API.Network.CheckInternet();
		if (API_AM_Info.internetReachable)
        {
            string url = AM.API.User.CheckAccessToken(API_AM_Info.BASE_URL + "/" + API_AM_Info._id_player + "/aircraft/reconfigure?access_token=");
			Debug.Log(HideToken(url));

            if (string.IsNullOrEmpty(name))
            {
                name = "default";
            }

            // Logs the values as they are sent, with the name after the default has been applied.
            Debug.Log("aircraftID:" + aircraftID + " / name:" + name + " / seatsEco:" + seatsEco + " / seatsBus:" + seatsBus + " / seatsFirst:" + seatsFirst + " / payload:" + payload);
            
            Hashtable hash = new Hashtable();
			hash.Add("aircraftId", aircraftID);
			hash.Add("name",name);
            hash.Add("seatsEco", seatsEco);
            hash.Add("seatsBus", seatsBus);
            hash.Add("seatsFirst", seatsFirst);
            hash.Add("payload", payload);

			API_Request request = new API_Request(UnityWebRequest.Post(url, AM.CreateFormLegacy(hash)), this, ReconfigDelegate,hash);
		}
    }

    void ReconfigDelegate(API_Response response, Hashtable passedParams)
    {
        if (response.state == API_Response.State.success)
        {
            ReconfiguratedAircraft tReconfiguratedAircraft = JsonUtility.FromJson<ReconfiguratedAircraft>(response.responseMessage);
            AircraftReconfigured(tReconfiguratedAircraft);

            AM.SendEvent("Reconfig", Time.time - requestStartReconfig);
        }
        else
        {
            Debug.Log("Error in RequestReconfigRoutine:" + response.responseMessage);
            AM.RequestFailed("Reconfig", response.responseMessage, passedParams);
            if (response.isUnauthorized())
            {
                // The retry casts every stored value back to string, matching how the routine
                // stored them.
                AM.API.User.Refresh(() => ReconfigAircraft((string)passedParams["aircraftId"], (string)passedParams["name"],
                    (string)passedParams["seatsEco"], (string)passedParams["seatsBus"], (string)passedParams["seatsFirst"], (string)passedParams["payload"]));
            }
        }
    }

    public void ReconfigAircraft(string aircraftID, string name, string seatsEco, string seatsBus, string seatsFirst, string payload)
    {
        StartCoroutine(RequestReconfigRoutine(aircraftID, name, seatsEco, seatsBus, seatsFirst, payload));
    }

    #endregion

    #region FLIGHT

    public delegate void OnAircraftFlightsFinishedHandler(Aircraft_ShowFlightsResult aircraftFlights);
    public event OnAircraftFlightsFinishedHandler OnAircraftFlightsFinished;

    private void AircraftFlightsFinished(Aircraft_ShowFlightsResult aircraftFlights)
    {
        if (OnAircraftFlightsFinished != null)
            OnAircraftFlightsFinished(aircraftFlights);
    }

    IEnumerator ShowFlightsRoutine(string aircraftID, string timestamp, int page)
    {
        requestStartFlights = Time.time;

        
		yield return AM.API.Network.CheckInternet();
		if (API_AM_Info.internetReachable)
        {
            // aircraftID, timestamp and page all go into the path, not the query.
            string url = AM.API.User.CheckAccessToken(API_AM_Info.BASE_URL + "/" + API_AM_Info._id_player + "/aircraft/"+aircraftID+"/flights/"+ timestamp+"/"+page+"?access_token=");
			Debug.Log(HideToken(url));

            Hashtable passingParams = new Hashtable();
            passingParams.Add("aircraftID", aircraftID);
            passingParams.Add("timestamp", timestamp);
            passingParams.Add("page", page);
            API_Request request = new API_Request(UnityWebRequest.Get(url), this, FlightDelegate,passingParams);
		}
    }

    void FlightDelegate(API_Response response,Hashtable passedParams)
    {
        if(response.state == API_Response.State.success)
        {
            Aircraft_ShowFlightsResult aircraftFlights = JsonUtility.FromJson<Aircraft_ShowFlightsResult>(response.responseMessage);
            AircraftFlightsFinished(aircraftFlights);

            AM.SendEvent("ShowFlightsOnAircraft", Time.time - requestStartFlights);
        }
        else
        {
            Debug.Log("Error in ShowFlightsRoutine:" + response.responseMessage);
            AM.RequestFailed("ShowFlightsOnAircraft", response.responseMessage);
            if (response.isUnauthorized())
            {
                // The retry asks again for the same aircraft, timestamp and page.
                AM.API.User.Refresh(() => ShowFlight((string)passedParams["aircraftID"], (string)passedParams["timestamp"], (int)passedParams["page"]));
            }
        }
    }

    /// <summary>
    /// Lance la coroutine si il y a internet.
    /// </summary>
    /// <param name="aircraftID"></param>
    /// <param name="timestamp"></param>
    /// <param name="page"></param>
    public void ShowFlight(string aircraftID, string timestamp, int page)
    {
        StartCoroutine(ShowFlightsRoutine(aircraftID, timestamp, page));
    }

    #endregion


    #region Leasing

    public delegate void OnLeasingExtendedHandler(ExtendRental extendRental);
    public event OnLeasingExtendedHandler OnLeasingExtended;

    private void LeasingExtended(ExtendRental extendRental)
    {
        if (OnLeasingExtended != null)
            OnLeasingExtended(extendRental);
    }

    IEnumerator ExtendLeasingRoutine(string aircraftID, int days,bool quickExtend)
    {
        requestStartRent = Time.time;

		yield return AM.API.Network.CheckInternet();
		if (API_AM_Info.internetReachable)
        {
            string url = AM.API.User.CheckAccessToken(API_AM_Info.BASE_URL + "/" + API_AM_Info._id_player + "/aircraft/" + aircraftID + "/extendRent?access_token=");
			Debug.Log(HideToken(url));

            // Only days goes in the form and the id rides in the path. quickExtend stays on the
            // client, where it chooses the name that the timing or failure is reported under.
            Hashtable hash = new Hashtable();
            hash.Add("days", days);


            Hashtable passingParams = new Hashtable();
            passingParams.Add("aircraftID", aircraftID);
            passingParams.Add("days", days);
			passingParams.Add("quickExtend", quickExtend);

			API_Request request = new API_Request(UnityWebRequest.Post(url, AM.CreateFormLegacy(hash)), this, LeasingDelegate, passingParams);
		}
    }

    void LeasingDelegate(API_Response response,Hashtable passedParams)
    {
        if (response.state == API_Response.State.success)
        {
            ExtendRental extentRental = JsonUtility.FromJson<ExtendRental>(response.responseMessage);
            LeasingExtended(extentRental);
			
            // The same answer is timed under one of two names, chosen by quickExtend.
            if ((bool)passedParams["quickExtend"])
				AM.SendEvent("QuickExtendLeasing", Time.time - requestStartRent);
			else
				AM.SendEvent("ExtendLeasing", Time.time - requestStartRent);
			
        }
        else
        {
			Debug.Log("Error in ExtendLeasingRoutine :" + response.responseMessage);
			if ((bool)passedParams["quickExtend"])
				AM.RequestFailed("QuickExtendLeasing", response.responseMessage);
			else
				AM.RequestFailed("ExtendLeasing", response.responseMessage);
			
            if (response.isUnauthorized())
            {
                AM.API.User.Refresh(() => ExtendLeasing((string)passedParams["aircraftID"], (int)passedParams["days"], (bool)passedParams["quickExtend"]));
            }
        }
    }

    /// <summary>
    /// Appelle la coroutine si internet est actif.
    /// </summary>
    public void ExtendLeasing(string aircraftID,  int days, bool quickExtend)
    {
        StartCoroutine(ExtendLeasingRoutine(aircraftID, days,quickExtend));
    }

    // The newer form names the aircraft for the caller's own messages; the request is the same
    public void ExtendLeasing(string aircraftID, int days, bool quickExtend, string aircraftName) { ExtendLeasing(aircraftID, days, quickExtend); }

    #endregion


    #region CURRENT FLIGHT

    public delegate void OnCurrentFlightHandler(CurrentFlightInfo currentFlightInfo);
    public event OnCurrentFlightHandler OnCurrentFlight;

    private void CurrentFlight(CurrentFlightInfo currentFlightInfo)
    {
        if (OnCurrentFlight != null)
            OnCurrentFlight(currentFlightInfo);
    }

    IEnumerator CurrentFlightRoutine(string aircraftID, string flightId,bool isPlanningId)
    {
        requestStartCurrentFlight = Time.time;
        yield return AM.API.Network.CheckInternet();
        if (API_AM_Info.internetReachable)
        {
            string url = string.Empty;
            // isPlanningId decides whether flightId is sent in the query as planningId or as
            // flightId.
            if(isPlanningId)
                url = AM.API.User.CheckAccessToken(API_AM_Info.BASE_URL + "/" + API_AM_Info._id_player + "/aircraft/" + aircraftID + "/currentFlight?planningId=" + flightId + "&access_token=");
            else
                url = AM.API.User.CheckAccessToken(API_AM_Info.BASE_URL + "/" + API_AM_Info._id_player + "/aircraft/" + aircraftID + "/currentFlight?flightId=" + flightId + "&access_token=");
            Debug.Log(HideToken(url));

            Hashtable passingParams = new Hashtable();
            passingParams.Add("aircraftID", aircraftID);
            passingParams.Add("flightId", flightId);
            passingParams.Add("isPlanningId", isPlanningId);

            // The three arguments are kept only so the retry can resend the same query.
            API_Request request = new API_Request(UnityWebRequest.Get(url), this, CurrentFlightDelegate, passingParams);
        }
    }

    void CurrentFlightDelegate(API_Response response, Hashtable passedParams)
    {
        if (response.state == API_Response.State.success)
        {
            CurrentFlightInfo currentFlightInfo = JsonUtility.FromJson<CurrentFlightInfo>(response.responseMessage);
            // ProcessDates' result replaces the flight before handlers see it; currentFlightInfo
            // and its flight must be present here.
            currentFlightInfo.currentFlightInfo.flight = currentFlightInfo.currentFlightInfo.flight.ProcessDates();
            CurrentFlight(currentFlightInfo);

            AM.SendEvent("CurrentFlightRoutine", Time.time - requestStartCurrentFlight);
        }
        else
        {
            // Only an unauthorized answer is handled, by refreshing and resending; any other
            // failure raises nothing.
            if (response.isUnauthorized())
            {
                AM.API.User.Refresh(() => CurrentFlight((string)passedParams["aircraftID"], (string)passedParams["flightId"], (bool)passedParams["isPlanningId"]));
            }
        }
    }

    /// <summary>
    /// Public overload that starts the request; the private one-argument CurrentFlight is what
    /// raises the event.
    /// </summary>
    public void CurrentFlight(string aircraftID, string flightId, bool isPlanningId)
    {
        StartCoroutine(CurrentFlightRoutine(aircraftID, flightId, isPlanningId));
    }


    #endregion

    public delegate void OnAircraftRepairedHandler(RepairedAircraft repairedAircraft);
    public event OnAircraftRepairedHandler OnAircraftRepaired;
    /// <summary>
    /// Uses the BFA_AIRCRAFT list type, not the AIRCRAFTS one of the older fleet requests.
    /// </summary>
    public delegate void OnAllAircraftsOptimizedRequestFinishedHandler(APIJSON.BFA_AIRCRAFT.AircraftsListResult aircraftListResult);
    public event OnAllAircraftsOptimizedRequestFinishedHandler OnAllAircraftsOptimizedRequestFinished;

    // checkType: the maintenance check asked (A, C or D)
    public void RepairAircraft(string aircraftID, string checkType)
    {
		// This method and the two bfa requests below skip the internet check and the coroutine and
		// send at once. The start time is a local captured by the callback, so overlapping calls
		// are timed separately. A retry calls the method again with the captured arguments.
		float start = Time.time;
		string url = AM.API.User.CheckAccessToken(API_AM_Info.BASE_URL + "/" + API_AM_Info._id_player + "/aircraft/" + aircraftID + "/repair" + "?access_token=");
		// checkType is the only form field; the aircraft id goes in the path.
		Hashtable form = new Hashtable { { "checkType", checkType } };
		// The callback is a lambda, so no Hashtable of parameters is passed for a retry.
		new API_Request(UnityWebRequest.Post(url, AM.CreateFormLegacy(form)), this, (response, passedParams) =>
		{
			if (response.state == API_Response.State.OK)
			{
				RepairedAircraft result = JsonUtility.FromJson<RepairedAircraft>(response.responseMessage);
				if (OnAircraftRepaired != null) OnAircraftRepaired(result);
				AM.SendEvent("RepairAircraft", Time.time - start);
			}
			else
			{
				AM.RequestFailed("RepairAircraft", response.responseMessage);
				if (response.isUnauthorized())
					AM.API.User.Refresh(() => RepairAircraft(aircraftID, checkType));
			}
		});
    }

    // hubId -1: the aircraft of every hub
    public void RequestAllAircraftsOptimized(int hubId = -1)
    {
		float start = Time.time;
		// A hubId of 0 or more adds the filter, and the '&' or '?' keeps access_token a query
		// parameter either way. For example, hubId 2 gives .../bfa/aircraft?hubId=2&access_token=,
		// and -1 gives .../bfa/aircraft?access_token=.
		string url = AM.API.User.CheckAccessToken(API_AM_Info.BASE_URL + "/" + API_AM_Info._id_player + "/bfa/aircraft" + (hubId >= 0 ? "?hubId=" + hubId + "&" : "?") + "access_token=");
		new API_Request(UnityWebRequest.Get(url), this, (response, passedParams) =>
		{
			if (response.state == API_Response.State.OK)
			{
				APIJSON.BFA_AIRCRAFT.AircraftsListResult result = JsonUtility.FromJson<APIJSON.BFA_AIRCRAFT.AircraftsListResult>(response.responseMessage);
				if (OnAllAircraftsOptimizedRequestFinished != null) OnAllAircraftsOptimizedRequestFinished(result);
				AM.SendEvent("AllAircraftsOptimized", Time.time - start);
			}
			else
			{
				AM.RequestFailed("AllAircraftsOptimized", response.responseMessage);
				if (response.isUnauthorized())
					AM.API.User.Refresh(() => RequestAllAircraftsOptimized(hubId));
			}
		});
    }

    public delegate void OnAllModelsOptimizedRequestFinishedHandler(APIJSON.BFA_MODEL.ModelsListResult modelsListResult);
    public event OnAllModelsOptimizedRequestFinishedHandler OnAllModelsOptimizedRequestFinished;
    /// <summary>
    /// Raised for failures other than unauthorized ones, with a BaseMessage built from the response
    /// code and text; only the model list has an error event.
    /// </summary>
    public event System.Action<APIJSON.GLOBAL.BaseMessage> OnAllModelsOptimizedError;

    // Every aircraft model of the game (the "bfa" cache that the fleet's rows read their model from)
    public void RequestAllModelsOptimized()
    {
		float start = Time.time;
		string url = AM.API.User.CheckAccessToken(API_AM_Info.BASE_URL + "/" + API_AM_Info._id_player + "/bfa/aircraft/model" + "?access_token=");
		new API_Request(UnityWebRequest.Get(url), this, (response, passedParams) =>
		{
			if (response.state == API_Response.State.OK)
			{
				APIJSON.BFA_MODEL.ModelsListResult result = JsonUtility.FromJson<APIJSON.BFA_MODEL.ModelsListResult>(response.responseMessage);
				if (OnAllModelsOptimizedRequestFinished != null) OnAllModelsOptimizedRequestFinished(result);
				AM.SendEvent("AllModelsOptimized", Time.time - start);
			}
			else
			{
				AM.RequestFailed("AllModelsOptimized", response.responseMessage);
				// An unauthorized answer refreshes and resends instead, so handlers of the error
				// event never see it.
				if (response.isUnauthorized())
					AM.API.User.Refresh(() => RequestAllModelsOptimized());
				else if (OnAllModelsOptimizedError != null)
					OnAllModelsOptimizedError(new APIJSON.GLOBAL.BaseMessage(response.responseCode, response.responseMessage));
			}
		});
    }
}
