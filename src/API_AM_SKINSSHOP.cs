// API_AM_SKINSSHOP

using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;
// using AIECSYS;
using APIJSON.BFA_SKINS;
using APIJSON.SKINSSHOP;
using APIJSON.GLOBAL;

/// <summary>
/// Skin shop client. Each public Request method forwards to a private routine that builds the path
/// and a passingParams table, and the matching Handle...Delegate receives the response with that
/// table. On success a private finisher raises the public event. The table doubles as retry state:
/// the refresh callback rebuilds the request from its values after a token refresh.
/// </summary>
public class API_AM_SKINSSHOP : APIHandler
{
	/// <summary>
	/// Signatures for the public events below, one per request kind, plus an error signature used
	/// only by the AllSkinsOptimized flow.
	/// </summary>
	public delegate void OnSkinsFinishedHandler(SkinsResult skinsResult);
	public delegate void OnAircraftsFinishedHandler(AircraftsResult aircraftsResult);
	public delegate void OnBuySkinHandler(SkinBuyResult message);
	public delegate void OnAskPublicHandler(BaseMessage message);
	public delegate void OnApplySkinHandler(BaseMessage message);
	public delegate void OnAircraftsListFinishedHandler(AircraftsListResult aircraftsList);
	public delegate void OnRemoveSkinRequestFinishedHandler(RemovedSkin removedSkin);
	public delegate void OnMarketSubmitRequestFinishedHandler(SkinMarketResult message);
	public delegate void OnHistoryRequestFinishedHandler(HistoryResult result);
	public delegate void OnAllSkinsOptimizedFinishedHandler(SkinsListResult skinsResult);
	public delegate void OnAllSkinsOptimizedTimeoutOrUnknownErrorHandle(BaseMessage baseMessage);
	public delegate void OnSkinsByAircraftIDFinishedHandler(SkinsResult skinsResult);

	#region Skins request

	/// <summary>
	/// Each request name is API_NAME plus the request kind, e.g. "SKINSSHOP_Skins", and is handed
	/// to API_Request.
	/// </summary>
	const string API_NAME = "SKINSSHOP_";
	const string requestSkinsName = API_NAME + "Skins";
	const string requestAircraftsName = API_NAME + "Aircrafts";
	const string requestBuySkinName = API_NAME + "BuySkin";
	const string requestApplySkinName = API_NAME + "ApplySkin";
	const string requestAircraftsListName = API_NAME + "AircraftsList";
	const string requestRemoveSkin = API_NAME + "RemoveSkin";
	const string requestAskPublic = API_NAME + "AskPublic";
	const string requestMarketSubmit = API_NAME + "MarketSubmit";
	const string requestHistory = API_NAME + "History";
	const string requestSkinsListOptimizedName = API_NAME + "SkinsListOptimized";
	const string requestSkinsByAircraftIDName = API_NAME + "SkinsByAircraftID";

	/// <summary>
	/// Each handler subtracts its own field from Time.time to get the duration it sends with the
	/// success event.
	/// </summary>
	float requestStartSkins;
	float requestStartAircrafts;
	float requestStartBuySkin;
	float requestStartApplySkin;
	float requestStartAircraftsList;
	float requestStartRemoveSkin;
	float requestStartAskPublic;
	float requestStartMarketSubmit;
	float requestStartHistory;
	float requestStartSkinsListOptimized;
	float requestStartSkinsByAircraftID;


	/// <summary>
	/// The defaults ask for page 1 from "marketAndZendara", with no aircraft, type or search
	/// filter, sorted by id in descending order.
	/// </summary>
	public void RequestSkins(int page = 1, int aircraftID = -1, int[] aircraftIDs = null, string from = "marketAndZendara", string type = "",
		bool onlyFree = false, string search = "", string orderBy = "id")
	{
		// The aircraftIDs array is only used when no single aircraftID is given; if aircraftID is
		// set, the array is dropped.
		RequestSkinsRoutine(page, aircraftID, aircraftID == -1 ? aircraftIDs : null, from, type, onlyFree, search, orderBy);
	}

	private void RequestSkinsRoutine(int page, int aircraftID, int[] aircraftIDs, string from, string type,
		bool onlyFree, string search, string orderBy)
	{
		string selectedAircraftIDs = "";

		// {3, 7} builds "aircraftIds=3,7&", an empty array builds "aircraftIds=&", and null adds
		// nothing.
		if (aircraftIDs != null)
		{
			selectedAircraftIDs = "aircraftIds=";
			for (int i = 0; i < aircraftIDs.Length; i++) 
			{
				selectedAircraftIDs += aircraftIDs [i];
				if (i + 1 < aircraftIDs.Length) 
					selectedAircraftIDs += ",";
			}
			selectedAircraftIDs += "&";
		}
		
		// Example: page 2, aircraftID -1, ids {3, 7}, type "all", onlyFree true, orderBy "name"
		// gives
		// "/shop/skin/getSkins/2?aircraftIds=3,7&from=marketAndZendara&type=&onlyFree=1&search=&orderBy=name&order=asc".
		// Type "all" is sent empty, and any orderBy other than "name" sorts descending.
		string path = 
			"/shop/skin/getSkins/" + page + "?" + 
			(aircraftID == -1 ? "" : "aircraftId=" + aircraftID + "&") + selectedAircraftIDs + "from=" + from + "&type=" + (type == "all" ? ""  : type) + "&onlyFree=" +
			Convert.ToInt32(onlyFree) + "&search=" + search + "&orderBy=" + orderBy + (orderBy == "name" ? "&order=asc" : "&order=desc");
		
		// HandleSkinsDelegate reads these values back with casts, so each must keep the type added
		// here (int, bool or string).
		Hashtable passingParams = new Hashtable();
		passingParams.Add("page", page);
		passingParams.Add("aircraftID", aircraftID);
		passingParams.Add("from", from);
		passingParams.Add("type", type);
		passingParams.Add("onlyFree", onlyFree);
		passingParams.Add("search", search);
		passingParams.Add("orderBy", orderBy);
		StartGetRequest(path, ref requestStartSkins, requestSkinsName, HandleSkinsDelegate, passingParams);
	}

	private void HandleSkinsDelegate(API_Response response, Hashtable passedParams)
	{
		// The lambda is the refresh callback; after an unauthorized response it reissues
		// RequestSkins from the stored values.
		HandleResponse<SkinsResult>(response, passedParams, SkinsRequestFinished, () => { RequestSkins((int)passedParams["page"],(int)passedParams["aircraftID"],null,passedParams["from"].ToString(),passedParams["type"].ToString(),(bool)passedParams["onlyFree"],passedParams["search"].ToString(),passedParams["orderBy"].ToString());}, "Skins", requestStartSkins);
	}

	public event OnSkinsFinishedHandler OnSkinsRequestFinished;
	void SkinsRequestFinished(SkinsResult skinsResult)
	{
		if(OnSkinsRequestFinished != null)
			OnSkinsRequestFinished.Invoke(skinsResult);
	}

	#endregion Skins request

	#region Aircrafts request

	public void RequestAircrafts(bool playerOnly = false, string orderBy = "name", string type = "all")
	{
		RequestAircraftsRoutine(playerOnly, orderBy, type);
	}

	private void RequestAircraftsRoutine(bool playerOnly, string orderBy, string type)
	{	
		// playerOnly is sent as 1 or 0. The path already contains "?", so MakeURL adds the token
		// with "&".
		string path = "/shop/skin/getAircrafts/noPagination?" + 
			(playerOnly ? "playerOnly=1&" : "playerOnly=0&") + "type=" + type + "&orderBy=" + orderBy + "&";
		Hashtable passingParams = new Hashtable();
		passingParams.Add("playerOnly", playerOnly);
		passingParams.Add("orderBy", orderBy);
		StartGetRequest(path, ref requestStartAircrafts, requestAircraftsName, HandleAircraftsDelegate, passingParams);
	}

	void HandleAircraftsDelegate(API_Response response, Hashtable passedParams)
	{
		HandleResponse<AircraftsResult>(response, passedParams, AircraftsRequestFinished, () => { RequestAircrafts((bool)passedParams["playerOnly"],passedParams["orderBy"].ToString(),"all");}, "ShopSkinsAircrafts", requestStartAircrafts);
	}

	public event OnAircraftsFinishedHandler OnAircraftsRequestFinished;
	void AircraftsRequestFinished(AircraftsResult aircraftsResult)
	{
		if(OnAircraftsRequestFinished != null)
			OnAircraftsRequestFinished.Invoke(aircraftsResult);
	}

	#endregion Aircrafts request

	#region BuySkin request

	public void RequestBuySkin(int skinID, bool payPublicPrice = false)
	{
		RequestBuySkinRoutine(skinID, payPublicPrice);
	}

	void RequestBuySkinRoutine(int skinID, bool payPublicPrice)
	{
		// The same table fills the POST form and also comes back to HandleBuySkinDelegate, where
		// skin_id and payPublicPrice are cast back for a retry.
		Hashtable passingParams = new Hashtable();
		passingParams.Add("skin_id", skinID);
		passingParams.Add("payPublicPrice", payPublicPrice);
		WWWForm form = AM.CreateFormLegacy(passingParams);

		StartPostRequest("/shop/skin/buy", form, ref requestStartBuySkin, requestBuySkinName, HandleBuySkinDelegate, passingParams);
	}

	void HandleBuySkinDelegate(API_Response response, Hashtable passedParams)
	{
		HandleResponse<SkinBuyResult>(response, passedParams, BuySkinRequestFinished, () => { RequestBuySkin((int)passedParams["skin_id"],(bool)passedParams["payPublicPrice"]);}, "ShopSkinsBuySkin", requestStartBuySkin);
	}

	public event OnBuySkinHandler OnBuySkinRequestFinished;
	void BuySkinRequestFinished(SkinBuyResult message)
	{
		if(OnBuySkinRequestFinished != null)
			OnBuySkinRequestFinished.Invoke(message);
	}

	#endregion BuySkin request

	#region AskPublic request

	public void RequestAskPublic(int skinID)
	{
		RequestAskPublicRoutine(skinID);
	}

	void RequestAskPublicRoutine(int skinID)
	{
		// skin_id is both the only form field and the only value the retry needs.
		Hashtable passingParams = new Hashtable();
		passingParams.Add("skin_id", skinID);
		WWWForm form = AM.CreateFormLegacy(passingParams);

		StartPostRequest("/shop/skin/askPublic", form, ref requestStartAskPublic, requestAskPublic, HandleAskPublicDelegate, passingParams);
	}

	void HandleAskPublicDelegate(API_Response response, Hashtable passedParams)
	{
		HandleResponse<BaseMessage>(response, passedParams, AskPublicRequestFinished, () => { RequestAskPublic((int)passedParams["skin_id"]);}, "ShopSkinAskPublic", requestStartAskPublic);
	}

	public event OnAskPublicHandler OnAskPublicRequestFinished;
	void AskPublicRequestFinished(BaseMessage message)
	{
		if(OnAskPublicRequestFinished != null)
			OnAskPublicRequestFinished.Invoke(message);
	}

	#endregion AskPublic request

	#region ApplySkin request

	public void RequestApplySkin(int skinID, bool selectAll, List<int> aircraftsSelected)
	{
		RequestApplySkinRoutine(skinID, selectAll, aircraftsSelected);
	}

	void RequestApplySkinRoutine(int skinID, bool selectAll, List<int> aircraftsSelected)
	{
		Hashtable passingParams = new Hashtable();
		passingParams.Add("skin_id", skinID);
		// The server receives apply_to_all as "1" or "0"; selectAllBool keeps the bool so the
		// retry can pass it back.
		passingParams.Add("apply_to_all", selectAll?"1":"0");
		passingParams.Add("selectAllBool", selectAll);
		// aircraftsSelected must not be null. Each id gets its own indexed key: {12, 40} gives
		// aircraft_ids[0]=12 and aircraft_ids[1]=40 with aircraftsSelectedCount 2. The whole
		// table, including the count and the bool, is handed to CreateFormLegacy.
		passingParams.Add("aircraftsSelectedCount", aircraftsSelected.Count);
		for(int i = 0; i < aircraftsSelected.Count; i++)
		{
			passingParams.Add("aircraft_ids[" + i + "]", aircraftsSelected[i]);
		}

		WWWForm form = AM.CreateFormLegacy(passingParams);

		StartPostRequest("/shop/skin/apply", form, ref requestStartApplySkin, requestApplySkinName, HandleApplySkinDelegate, passingParams);
	}

	void HandleApplySkinDelegate(API_Response response, Hashtable passedParams)
	{
		// Rebuilds the id list from aircraftsSelectedCount and the indexed keys before
		// HandleResponse, so the retry lambda can pass the list back to RequestApplySkin.
		List<int> ids = new List<int>();
		for(int i = 0; i < (int)passedParams["aircraftsSelectedCount"]; i++)
		{
			ids.Add((int)passedParams["aircraft_ids[" + i + "]"]);
		}
		
		HandleResponse<BaseMessage>(response, passedParams, ApplySkinRequestFinished, () => { RequestApplySkin((int)passedParams["skin_id"],(bool)passedParams["selectAllBool"],ids);}, "ShopSkinsApplySkin", requestStartApplySkin);
	}

	public event OnApplySkinHandler OnApplySkinRequestFinished;
	void ApplySkinRequestFinished(BaseMessage message)
	{
		if(OnApplySkinRequestFinished != null)
			OnApplySkinRequestFinished.Invoke(message);
	}

	#endregion ApplySkin request

	#region AircraftsList request

	public void RequestAircraftsList(int page, int modelID)
	{
		RequestAircraftsListRoutine(page, modelID);
	}

	private void RequestAircraftsListRoutine(int page, int modelID)
	{
		Hashtable passingParams = new Hashtable();
		passingParams.Add("page", page);
		passingParams.Add("modelID", modelID);
		// This path, e.g. "/shop/skin/getAircraftsForId/5/1", has no "?", so MakeURL starts the
		// query with "?access_token=".
		StartGetRequest("/shop/skin/getAircraftsForId/" + modelID + "/" + page, ref requestStartAircraftsList, requestAircraftsListName, HandleAircraftsListDelegate, passingParams);
	}

	void HandleAircraftsListDelegate(API_Response response, Hashtable passedParams)
	{
		HandleResponse<AircraftsListResult>(response, passedParams, AircraftsListRequestFinished, () => { RequestAircraftsList((int)passedParams["page"],(int)passedParams["modelID"]);}, "SkinShop AircraftsList", requestStartAircraftsList);
	}

	public event OnAircraftsListFinishedHandler OnAircraftsListRequestFinished;
	void AircraftsListRequestFinished(AircraftsListResult aircraftsList)
	{
		if(OnAircraftsListRequestFinished != null)
			OnAircraftsListRequestFinished.Invoke(aircraftsList);
	}

	#endregion AircraftsList request

	#region RemoveSkin request

	public void RequestRemoveSkin(int skin_id)
	{
		RequestRemoveSkinRoutine(skin_id);
	}

	private void RequestRemoveSkinRoutine(int skin_id)
	{
		Hashtable passingParams = new Hashtable();
		// skin_id is stored as a string, so the retry converts it with Convert.ToInt32 instead of
		// casting.
		passingParams.Add("skin_id", skin_id.ToString());
		// The hash covers a fixed leading string, the skin id followed by ":", and the player id;
		// for skin 55 and player 9 the last two parts are "55:" and "9". It is computed when the
		// request is built, from the same player id that MakeURL uses by default.
		string[] plainText = new string[3];
		plainText[0] = "REMOVE_SKIN_SALT_PLACEHOLDER:";
		plainText[1] = skin_id + ":";
		plainText[2] = API_AM_Info._id_player.ToString();

		passingParams.Add("hash", AMTools.HashStringArray(plainText));

		WWWForm form = AM.CreateFormLegacy(passingParams);
		StartPostRequest("/shop/skin/remove", form, ref requestStartRemoveSkin, requestRemoveSkin, HandleRemoveSkinDelegate, passingParams);
	}

	private void HandleRemoveSkinDelegate(API_Response response, Hashtable passedParams)
	{
		HandleResponse<APIJSON.SKINSSHOP.RemovedSkin>(response, passedParams, RemoveSkinRequestFinished, () => { RequestRemoveSkin(Convert.ToInt32(passedParams["skin_id"]));}, "SkinShop RemoveSkin", requestStartRemoveSkin);
	}

	public event OnRemoveSkinRequestFinishedHandler OnRemoveSkinRequestFinished;
	private void RemoveSkinRequestFinished(RemovedSkin removedSkin)
	{
		if(OnRemoveSkinRequestFinished != null)
			OnRemoveSkinRequestFinished.Invoke(removedSkin);
	}

	#endregion RemoveSkin request

	#region MarketSubmit request

	public void RequestMarketSubmit(int skin_id)
	{
		RequestMarketSubmitRoutine(skin_id);
	}

	private void RequestMarketSubmitRoutine(int skin_id)
	{
		Hashtable passingParams = new Hashtable();
		// Stored as a string, so the handler converts it back with Convert.ToInt32 for a retry.
		passingParams.Add("skin_id", skin_id.ToString());

		WWWForm form = AM.CreateFormLegacy(passingParams);

		StartPostRequest("/shop/skin/marketSubmit", form, ref requestStartMarketSubmit, requestMarketSubmit, HandleMarketSubmitDelegate, passingParams);
	}

	private void HandleMarketSubmitDelegate(API_Response response, Hashtable passedParams)
	{
		HandleResponse<APIJSON.SKINSSHOP.SkinMarketResult>(response, passedParams, MarketSubmitRequestFinished, () => { RequestMarketSubmit(Convert.ToInt32(passedParams["skin_id"]));}, "SkinShop MarketSubmit", requestStartMarketSubmit);
	}

	public event OnMarketSubmitRequestFinishedHandler OnMarketSubmitRequestFinished;
	private void MarketSubmitRequestFinished(SkinMarketResult message)
	{
		if(OnMarketSubmitRequestFinished != null)
			OnMarketSubmitRequestFinished.Invoke(message);
	}

	#endregion MarketSubmit request

	#region History request

	public void RequestHistory(int page, string orderBy)
	{
		RequestHistoryRoutine(page, orderBy);
	}

	private void RequestHistoryRoutine(int page, string orderBy)
	{
		Hashtable passingParams = new Hashtable();
		passingParams.Add("page", page.ToString());
		passingParams.Add("orderBy", orderBy);
		// The path already contains "?", so orderBy is joined with "&" and MakeURL also adds the
		// token with "&". page is stored as a string and converted back on retry.
		StartGetRequest("/shop/skin/history/" + page + "?&orderBy=" + orderBy, ref requestStartHistory, requestHistory, HandleHistoryDelegate, passingParams);
	}

	private void HandleHistoryDelegate(API_Response response, Hashtable passedParams)
	{
		HandleResponse<APIJSON.SKINSSHOP.HistoryResult>(response, passedParams, HistoryRequestFinished, () => { RequestHistory(Convert.ToInt32(passedParams["page"]),passedParams["orderBy"].ToString());}, "SkinShop History", requestStartHistory);
	}

	public event OnHistoryRequestFinishedHandler OnHistoryRequestFinished;
	private void HistoryRequestFinished(HistoryResult result)
	{
		if(OnHistoryRequestFinished != null)
			OnHistoryRequestFinished.Invoke(result);
	}

	#endregion History request

	#region AllSkinsOptimized request

	public void RequestAllSkinsOptimized()
	{
		RequestAllSkinsOptimizedRoutine();
	}

	private void RequestAllSkinsOptimizedRoutine()
	{
		// No passingParams are given, and the retry after a refresh needs no stored values.
		StartGetRequest("/bfa/aircraft/skin", ref requestStartSkinsListOptimized, requestSkinsListOptimizedName, HandleAllSkinsOptimizedDelegate);
	}

	/// <summary>
	/// Handles the response inline instead of through HandleResponse. There is no status check, and
	/// the failure is reported before any refresh. A non-auth failure goes to BasicErrorManagement
	/// in game; otherwise it raises OnAllSkinsOptimizedErrorHandler with a BaseMessage carrying the
	/// response code and text.
	/// </summary>
	private void HandleAllSkinsOptimizedDelegate(API_Response response, Hashtable passedParams)
	{
		if (response.state == API_Response.RESPONSE_SUCCESS)
		{
			SkinsListResult skinsResult = JsonUtility.FromJson<SkinsListResult>(response.responseMessage);

			ResourcesUpdater.SaveResources(skinsResult);

			ObjectiveManager.CheckForAchievements(skinsResult);

			AllSkinsOptimizedRequestFinished(skinsResult);
			AM.SendEvent("SkinsListOptimized", Time.time - requestStartSkinsListOptimized);
		}
		else
		{
			AM.RequestFailed("SkinsListOptimized", response.responseMessage);
			if (response.IsUnauthorized())
			{
				// After the token refresh the whole request is issued again.
				AM.API.User.Refresh(RequestAllSkinsOptimized);
			}
			else
            {
                if (API_AM_Info.IsInGame)
                {
                    AM.BasicErrorManagement(response);
                }
                else
                {
                    AllSkinsOptimizedTimeoutOrUnknownError(new APIJSON.GLOBAL.BaseMessage(response.responseCode,response.responseMessage));
                }
            }
		}
	}

	public event OnAllSkinsOptimizedFinishedHandler OnAllSkinsOptimizedRequestFinished;
	private void AllSkinsOptimizedRequestFinished(APIJSON.BFA_SKINS.SkinsListResult skinsResult)
	{
		OnAllSkinsOptimizedRequestFinished?.Invoke(skinsResult);
	}

	public event OnAllSkinsOptimizedTimeoutOrUnknownErrorHandle OnAllSkinsOptimizedErrorHandler;
	private void AllSkinsOptimizedTimeoutOrUnknownError(BaseMessage baseMessage)
    {
		OnAllSkinsOptimizedErrorHandler?.Invoke(baseMessage);
	}

	#endregion AllSkinsOptimized request

	#region SkinsByAircraftID request

	public void RequestSkinsByAircraftID(int aircraftID)
	{
		RequestSkinsByAircraftIDRoutine(aircraftID);
	}

	private void RequestSkinsByAircraftIDRoutine(int aircraftID)
	{
		// The only stored value is aircraftID, which the retry casts back to int.
		Hashtable passingParams = new Hashtable
		{
			{"aircraftID", aircraftID}
		};

		// The id sits in the middle of the path, e.g. "/shop/skin/7/getSkins". The path has no
		// "?", so MakeURL starts the query.
		StartGetRequest("/shop/skin/" + aircraftID + "/getSkins", ref requestStartSkinsByAircraftID, requestSkinsByAircraftIDName, HandleSkinsByAircraftIDDelegate, passingParams);
	}

	private void HandleSkinsByAircraftIDDelegate(API_Response response, Hashtable passedParams)
	{
		HandleResponse<SkinsResult>(response, passedParams, SkinsByAircraftIDRequestFinished, () => { RequestSkinsByAircraftID((int)passedParams["aircraftID"]); }, "SkinsByAircraft", requestStartSkinsByAircraftID);
	}

	public event OnSkinsByAircraftIDFinishedHandler OnSkinsByAircraftIDRequestFinished;
	private void SkinsByAircraftIDRequestFinished(SkinsResult skinsResult)
	{
		OnSkinsByAircraftIDRequestFinished?.Invoke(skinsResult);
	}

	#endregion
}
