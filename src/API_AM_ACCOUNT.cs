/*
 * Sends the current player's account requests to the server and reports the results back through
 * C# events. These cover email and password changes, guest deletion, reset, coupon codes, locale,
 * sponsorship details and sponsorship availability, plus a static token deletion at logout. Each
 * instance entry starts a coroutine that waits on the internet check, posts or gets through
 * API_Request, and hands the response to a private delegate. Where the body has a status field, 1
 * marks success. Most delegates answer an unauthorized response by asking AM.API.User.Refresh to
 * call the same public entry again, and failures are reported through AM.RequestFailed.
 */
using System.Collections;
using System.Collections.Generic;
using APIJSON.ACCOUNT.NEW_EMAIL;
using APIJSON.ACCOUNT.NEW_PASSWORD;
using APIJSON.ACCOUNT.RESET;
using APIJSON.ACCOUNT.SPONSORSHIP;
using APIJSON.ACCOUNT.COUPON_CODE;
// using DataDeserialize;
using I2.Loc;
using UnityEngine;
using UnityEngine.Networking;

public class API_AM_ACCOUNT : MonoBehaviour
{
    // Logout: the leaving account's tokens are deleted on its server (Connection calls it once the push token is unregistered)
    public static void DeleteTokens(int id, string baseURL, string token)
    {
        // The player id goes in the path and the token in the query, so this works for an account
        // other than the current one.
        string url = baseURL + "/" + id + "/account/delete/tokens?access_token=" + token;
        // Being static, it has no component of its own and passes AM.API.Account as the request
        // owner. The callback only reports failures: there is no event and no retry.
        new API_Request(UnityWebRequest.Post(url, AM.CreateFormLegacy(new Hashtable { { "deviceId", API_AM_Info._deviceId } })), AM.API.Account, (response, passedParams) =>
        {
            if (response.state != API_Response.State.SUCCESS)
                AM.RequestFailed("DeleteTokens", response.responseMessage);
        });
    }

    /// <summary>
    /// Each delegate and event pair below is raised by one private helper method once the matching
    /// response is parsed.
    /// </summary>
    public delegate void OnEmailChangedHandler(New_Email newEmail);

    public event OnEmailChangedHandler OnEmailChanged;

    public delegate void OnEmailChangedFailedHandler(New_Email newEmail);

    public event OnEmailChangedFailedHandler OnEmailChangedFailed;

    public delegate void OnPasswordChangedHandler(New_Password newPassword);

    public event OnPasswordChangedHandler OnPasswordChanged;

    public delegate void OnPasswordChangedFailedHandler();

    public event OnPasswordChangedFailedHandler OnPasswordChangedFailed;

    public delegate void OnAccountResetHandler(Reset reset);

    public event OnAccountResetHandler OnAccountReset;

    public delegate void OnValidateCodeCouponHandler(string message);

    public event OnValidateCodeCouponHandler OnValidateCodeCoupon;

    public delegate void OnValidateCodeCouponFailedHandler(string message);

    public event OnValidateCodeCouponFailedHandler OnValidateCodeCouponFailed;

    public delegate void OnSponsorshipRequestHandler(Sponsorship sponsorship);

    public event OnSponsorshipRequestHandler OnSponsorship;

    public delegate void OnSponsorshipAvailableRequestHandler(SponsorAvailability availability);

    public event OnSponsorshipAvailableRequestHandler OnSponsorshipAvailable;

    #region Email

    /// <summary>
    ///     Triggers the OnEmailChanged event
    /// </summary>
    /// <param name="newEmail"></param>
    private void EmailChanged(New_Email newEmail)
    {
        // With no subscriber the helper does nothing, so a result that nobody listens for is
        // dropped quietly.
        if (OnEmailChanged != null)
            OnEmailChanged(newEmail);
    }

    /// <summary>
    ///     Triggers the OnEmailChangedFailed event
    /// </summary>
    /// <param name="newEmail"></param>
    private void EmailChangedFailed(New_Email newEmail)
    {
        if (OnEmailChangedFailed != null)
            OnEmailChangedFailed(newEmail);
    }

    /// <summary>
    ///     Coroutine of ChangeMail.
    /// </summary>
    private IEnumerator ChangeEmailRoutine(string newMail, string facebookId = "")
    {
        // internetReachable is read only after this check has finished. When it is false the
        // routine ends without a request or any event.
        yield return AM.API.Network.CheckInternet();
        if (API_AM_Info.internetReachable == true)
        {
            // Like every per-player URL here, it ends in an empty access_token parameter and goes
            // through CheckAccessToken before being used.
            var url = AM.API.User.CheckAccessToken(API_AM_Info.BASE_URL + "/" + API_AM_Info._id_player + "/account/update/email?access_token=");
            #region hash
            // Index 0 on the result requires a params row with key 'password'; an empty result
            // throws before any request is built.
            var passwordText = DatabaseHandler.database.SelectAllFromTable(DatabaseHandler._PARAMS, "key = 'password'")[0].FindData("value").ToString();
            Hashtable hash = new Hashtable();
            hash.Add("newEmail", newMail);
            hash.Add("version", API_AM_Info.VERSION_CODE);
            // With the default empty facebookId the field is left out of the form entirely.
            if (!string.IsNullOrEmpty(facebookId))
                hash.Add("facebookId", facebookId.ToString());
            #endregion
            // Only the part before '?' is logged, so the access token never reaches the log.
            Debug.Log(@"Change Email: " + url.Split('?')[0]);

            #region PassingParams
            // The delegate runs later and keeps no locals. This table carries the new email, the
            // stored password and the facebookId for the local save and for a retry, plus the sent
            // form for failure reports.
            var passingParams = new Hashtable();
            passingParams.Add("newMail", newMail);
            passingParams.Add("passwordText", passwordText);
            passingParams.Add("facebookId", facebookId);
            passingParams.Add("hash", hash);
            #endregion

            API_Request request = new API_Request(UnityWebRequest.Post(url, AM.CreateFormLegacy(hash)), this, ChangeEmailDelegate, passingParams);
        }
    }

    private void ChangeEmailDelegate(API_Response response, Hashtable passedParams)
    {
        // Failure can come at two levels: the request state itself, or a successful request whose
        // body has a status other than 1.
        if (response.state == API_Response.State.SUCCESS)
        {
            New_Email newEmailDeserialized = JsonUtility.FromJson<New_Email>(response.responseMessage);
            if (newEmailDeserialized.status == 1)
            {
                #region SaveCloud
                //On met à jour le param email en BDD
                DatabaseHandler.database.UpdateTable(DatabaseHandler._PARAMS, new List<SQLiteAPIData>() { new SQLiteAPIData("value", passedParams["newMail"].ToString()) }, "key = 'login'");

                //On met a jour le fichier de save cloud en local
                AM.API.User.SaveCloud(passedParams["newMail"].ToString(), passedParams["passwordText"].ToString());
                #endregion

                // The event is raised only after the login row and the cloud save hold the new
                // email, so handlers see the stored value.
                EmailChanged(newEmailDeserialized);
            }
            else
            {
                AM.RequestFailed("ChangeEmailRoutine", newEmailDeserialized.message, passedParams["hash"] as Hashtable);
                // Handlers get the parsed body here; on a failed request without a body they get
                // null instead, so they must accept both.
                EmailChangedFailed(newEmailDeserialized);
            }
        }
        else
        {
            AM.RequestFailed("ChangeEmailRoutine", response.responseMessage, passedParams["hash"] as Hashtable);
            // An unauthorized answer raises no failure event. Instead, once the refresh completes,
            // ChangeMail runs again with the same arguments and repeats the whole coroutine.
            if (response.isUnauthorized())
            {
                Debug.Log(response.responseMessage);
                AM.API.User.Refresh(() => ChangeMail(passedParams["newMail"].ToString(), passedParams["facebookId"] as string));
            }
            else
            {
                Debug.Log("Sending fail event without json");
                EmailChangedFailed(null);
            }

        }
    }

    /// <summary>
    ///     Start the ChangeEmailRoutine coroutine.
    /// </summary>
    public void ChangeMail(string newEmail, string facebookId = "")
    {
        // This is the public entry point; the result arrives only through OnEmailChanged or
        // OnEmailChangedFailed.
        StartCoroutine(ChangeEmailRoutine(newEmail, facebookId));
    }

    #endregion

    #region Password

    private void PasswordChanged(New_Password newPassword)
    {
        if (OnPasswordChanged != null)
            OnPasswordChanged(newPassword);
    }

    private void PasswordChangedFailed()
    {
        if (OnPasswordChangedFailed != null)
            OnPasswordChangedFailed();
    }

    private IEnumerator ChangePasswordRoutine(string newPassword)
    {
        yield return AM.API.Network.CheckInternet();
        if (API_AM_Info.internetReachable == true)
        {
            var url = AM.API.User.CheckAccessToken(API_AM_Info.BASE_URL + "/" + API_AM_Info._id_player + "/account/update/password?access_token=");
            #region hash
            // This requires a params row with key 'login', whose value goes into the cloud save
            // after a successful change.
            var loginText = DatabaseHandler.database.SelectAllFromTable(DatabaseHandler._PARAMS, "key = 'login'")[0].FindData("value").ToString();
            Debug.Log(@"Change Password: " + url.Split('?')[0]);
            Hashtable hash = new Hashtable();
            // The server receives the password Base64 encoded, together with a hash built from
            // that encoded text and a fixed second string.
            hash.Add("newPassword", AMTools.Base64Encode(newPassword));
            hash.Add("hash", AMTools.HashStringArray(new string[] { AMTools.Base64Encode(newPassword), "HASH_KEY_PLACEHOLDER" }));
            hash.Add("version", API_AM_Info.VERSION_CODE);
            #endregion

            #region PassingParams
            var passingParams = new Hashtable();
            // The raw password is kept for the local row, the cloud save and a retry; only the
            // form carries the encoded form.
            passingParams.Add("newPassword", newPassword);
            passingParams.Add("loginText", loginText);
            passingParams.Add("hash", hash);
            #endregion

            API_Request request = new API_Request(UnityWebRequest.Post(url, AM.CreateFormLegacy(hash)), this, ChangePasswordDelegate, passingParams);
        }
    }

    private void ChangePasswordDelegate(API_Response response, Hashtable passedParams)
    {
        if (response.state == API_Response.State.SUCCESS)
        {
            New_Password newPasswordDeserialized = JsonUtility.FromJson<New_Password>(response.responseMessage);
            // On status 1 the event is raised before the password row and cloud save are updated,
            // so a handler reading the params table at that moment still sees the old value.
            if (newPasswordDeserialized.status == 1)
            {
                //On met à jour l'event
                PasswordChanged(newPasswordDeserialized);

                //On met à jour le param password en BDD
                DatabaseHandler.database.UpdateTable(DatabaseHandler._PARAMS, new List<SQLiteAPIData>() { new SQLiteAPIData("value", passedParams["newPassword"].ToString()) }, "key = 'password'");

                //On met a jour le fichier de save cloud en local
                AM.API.User.SaveCloud(passedParams["loginText"].ToString(), passedParams["newPassword"].ToString());
            }
            else
            {
                AM.RequestFailed("ChangePasswordRoutine", newPasswordDeserialized.message, passedParams["hash"] as Hashtable);
                PasswordChangedFailed();
            }
        }
        else
        {
            AM.RequestFailed("ChangePasswordRoutine", response.responseMessage, passedParams["hash"] as Hashtable);
            if (response.isUnauthorized())
            {
                // The retry passes the raw password, which is encoded again when the form is
                // rebuilt.
                AM.API.User.Refresh(() => ChangePassword(passedParams["newPassword"].ToString()));
            }
            else
                PasswordChangedFailed();
        }
    }


    public void ChangePassword(string newPassword)
    {
        StartCoroutine(ChangePasswordRoutine(newPassword));
    }




    #endregion
    //PING PONG
    public void DeleteGuestAccount()
    {
        // Nothing is raised for this request; callers get no result back.
        StartCoroutine(DeleteGuestAccountRoutine());
    }

    private IEnumerator DeleteGuestAccountRoutine()
    {
        yield return AM.API.Network.CheckInternet();
        if (API_AM_Info.internetReachable == true)
        {
            var url = AM.API.User.CheckAccessToken(API_AM_Info.BASE_URL + "/" + API_AM_Info._id_player + "/account/delete?access_token=");
            WWWForm form = new WWWForm();
            // The form holds only a fixed field. The account is identified by the player id in the
            // path.
            form.AddField("ping", "pong");
            API_Request request = new API_Request(UnityWebRequest.Post(url, form), this, DeleteGuestDelegate);
        }
    }

    private void DeleteGuestDelegate(API_Response response, Hashtable passedParams)
    {
        // Only the ERROR state is reported. There is no event and no refresh on an unauthorized
        // answer.
        if (response.state == API_Response.State.ERROR)
            AM.RequestFailed("DeleteGuestAccountRoutine", response.responseMessage);
    }

    #region Reset

    private void AccountReset(Reset reset)
    {
        if (OnAccountReset != null)
            OnAccountReset(reset);
    }

    public void ResetAccount()
    {
        StartCoroutine(ResetAccountRoutine());
    }

    private IEnumerator ResetAccountRoutine()
    {
        yield return AM.API.Network.CheckInternet();
        if (API_AM_Info.internetReachable == true)
        {
            // The endpoint takes no parameters beyond the player id and token.
            var url = AM.API.User.CheckAccessToken(API_AM_Info.BASE_URL + "/" + API_AM_Info._id_player + "/account/reset?access_token=");
            WWWForm form = new WWWForm();
            form.AddField("ping", "pong");
            API_Request request = new API_Request(UnityWebRequest.Post(url, form), this, ResetAccountDelegate);
        }

    }

    private void ResetAccountDelegate(API_Response response, Hashtable passedParams)
    {
        if (response.state == API_Response.State.SUCCESS)
        {
            Reset resetDeserialized = JsonUtility.FromJson<Reset>(response.responseMessage);
            // No status field is checked here: any successful response is parsed and passed on to
            // OnAccountReset.
            AccountReset(resetDeserialized);
        }
        else
        {
            // A failed reset is only logged, with no event and no retry.
            AM.RequestFailed("ResetAccountRoutine", response.responseMessage);
        }
    }

    #endregion

    #region Valid code coupon

    private void ValidateCodeCouponSuccess( string message)
    {
        if (OnValidateCodeCoupon != null)
            OnValidateCodeCoupon(message);
    }

    private void ValidateCodeCouponFailed( string message)
    {
        if (OnValidateCodeCouponFailed != null)
            OnValidateCodeCouponFailed(message);
    }

    public void ValidateCodeCoupon(string code)
    {
        // The result comes back through OnValidateCodeCoupon or OnValidateCodeCouponFailed, each
        // carrying the server's message.
        StartCoroutine(ValidateCodeCouponRoutine(code));
    }

    private IEnumerator ValidateCodeCouponRoutine(string code)
    {
        yield return AM.API.Network.CheckInternet();
        if (API_AM_Info.internetReachable == true)
        {
            var url = AM.API.User.CheckAccessToken(API_AM_Info.BASE_URL + "/" + API_AM_Info._id_player + "/account/codeCoupon?access_token=");

            Hashtable hash = new Hashtable();
            // The code is sent as typed, with no local check; an empty code still goes to the
            // server.
            hash.Add("codeCoupon", code);

            #region PassingParams
            var passingParams = new Hashtable();
            passingParams.Add("code", code);
            passingParams.Add("hash", hash);
            #endregion

            API_Request request = new API_Request(UnityWebRequest.Post(url, AM.CreateFormLegacy(hash)), this, ValidateCouponDelegate, passingParams);
        }
    }

    private void ValidateCouponDelegate(API_Response response, Hashtable passedParams)
    {
        if (response.state == API_Response.State.SUCCESS)
        {
            var codeCouponDeserialized = JsonUtility.FromJson<CouponCode>(response.responseMessage);
            if (codeCouponDeserialized.status == 1)
            {
                // Success passes on only the server's message, not the whole parsed object.
                ValidateCodeCouponSuccess(codeCouponDeserialized.message);
            }
            else
            {
                AM.RequestFailed("ValidateCodeCouponRoutine", codeCouponDeserialized.message, passedParams["hash"] as Hashtable);
                ValidateCodeCouponFailed(codeCouponDeserialized.message);
            }
        }
        else
        {
            AM.RequestFailed("ValidateCodeCouponRoutine", response.responseMessage, passedParams["hash"] as Hashtable);
            // After a refresh the same code is resubmitted. Any other failure passes the raw
            // response text to the failure event.
            if (response.isUnauthorized())
            {
                AM.API.User.Refresh(() => ValidateCodeCoupon(passedParams["code"].ToString()));
            }

            else
                 ValidateCodeCouponFailed(response.responseMessage);
        }
    }
    #endregion

    private IEnumerator ChangeLanguageRoutine()
    {
        yield return AM.API.Network.CheckInternet();
        if (API_AM_Info.internetReachable == true)
        {
            var url = AM.API.User.CheckAccessToken(API_AM_Info.BASE_URL + "/" + API_AM_Info._id_player + "/account/update/locale?access_token=");

            Hashtable hash = new Hashtable();
            // The I2 language name is mapped to a locale code: French gives fr, English gives en,
            // and any other language sends an empty locale.
            if (LocalizationManager.CurrentLanguage == "French")
            {
                hash.Add("locale", "fr");
            }
            else if (LocalizationManager.CurrentLanguage == "English")
            {
                hash.Add("locale", "en");
            }
            else
            {
                hash.Add("locale", string.Empty);
            }

            #region PassingParams
            var passingParams = new Hashtable();
            passingParams.Add("hash", hash);
            #endregion

            API_Request request = new API_Request(UnityWebRequest.Post(url, AM.CreateFormLegacy(hash)), this, ChangeLanguageDelegate, passingParams);
        }
    }

    private void ChangeLanguageDelegate(API_Response response, Hashtable passedParams)
    {
        // Only the ERROR state is handled. A refresh-and-retry is scheduled when unauthorized, and
        // the failure is logged either way; no event exists for this request.
        if (response.state == API_Response.State.ERROR)
        {
            if (response.isUnauthorized())
                AM.API.User.Refresh(() => ChangeLanguage());

            AM.RequestFailed("ChangeLanguageRoutine", response.responseMessage, passedParams["hash"] as Hashtable);
        }
    }

    public void ChangeLanguage()
    {
        StartCoroutine(ChangeLanguageRoutine());
    }

    #region Sponsorship 

    private void OnSponsorshipRequestFinished(Sponsorship sponsorship)
    {
        if (OnSponsorship != null)
        {
            OnSponsorship(sponsorship);
        }
    }

    private IEnumerator SponsorshipRoutine()
    {
        yield return AM.API.Network.CheckInternet();
        if (API_AM_Info.internetReachable == true)
        {
            var url = AM.API.User.CheckAccessToken(API_AM_Info.BASE_URL + "/" + API_AM_Info._id_player + "/account/sponsorship?access_token=");
            // A plain GET, so the player id and token in the URL are the only inputs.
            API_Request request = new API_Request(UnityWebRequest.Get(url), this, SponsorshipDelegate);
        }
    }

    private void SponsorshipDelegate(API_Response response, Hashtable passedParams)
    {
        if (response.state == API_Response.State.SUCCESS)
        {
            Debug.Log(response.responseMessage);
            Sponsorship platsListDeserialized = JsonUtility.FromJson<Sponsorship>(response.responseMessage);
            OnSponsorshipRequestFinished(platsListDeserialized);
            // -1 is passed where the agenda requests that measure their own duration pass elapsed
            // time.
            AM.SendEvent("Sponsorship", -1);
        }
        else
        {
            // The failure is logged and reported even when a refresh-and-retry has been scheduled,
            // so one unauthorized answer can give two reports.
            if (response.isUnauthorized())
            {
                AM.API.User.Refresh(() => RequestSponsorship());
            }
            Debug.Log("Error in SponsorshipRoutine:" + response.responseMessage);
            AM.RequestFailed("Sponsorship", response.responseMessage);
        }
    }

    public void RequestSponsorship()
    {
        StartCoroutine(SponsorshipRoutine());
    }
    #endregion


    #region Availabilities sponsorship
    private void OnSponsorshipAvailableRequestFinished(SponsorAvailability availability)
    {
        if (OnSponsorshipAvailable != null)
        {
            OnSponsorshipAvailable(availability);
        }
    }

    private IEnumerator RequestSponsorshipAvailableRoutine()
    {
        yield return AM.API.Network.CheckInternet();
        if (API_AM_Info.internetReachable == true)
        {
            // This URL is fixed and is not built from the player id, nor does it pass through
            // CheckAccessToken.
            var url = API_AM_Info.URL_SPONSORSHIP;

            Hashtable hash = new Hashtable();
            // The system field is always android, whatever platform the game runs on.
            hash.Add("system", "android");
            hash.Add("version", API_AM_Info.VERSION_CODE);

            API_Request request = new API_Request(UnityWebRequest.Post(url, AM.CreateFormLegacy(hash)), this, SponsorshipAvailableDelegate);
        }
    }

    private void SponsorshipAvailableDelegate(API_Response response, Hashtable passedParams)
    {
        if (response.state == API_Response.State.SUCCESS)
        {
            SponsorAvailability availabilityDeserialized = JsonUtility.FromJson<SponsorAvailability>(response.responseMessage);
            OnSponsorshipAvailableRequestFinished(availabilityDeserialized);
            AM.SendEvent("Sponsorship Available", -1);
        }
        else
        {
            if (response.isUnauthorized())
            {
                // The retry reruns the whole routine, including the internet check.
                AM.API.User.Refresh(() => RequestSponsorshipAvailable());
            }
            Debug.Log("Error in RequestSponsorshipAvailableRoutine:" + response.responseMessage);
            AM.RequestFailed("SponsorshipAvailable", response.responseMessage);
        }
    }

    public void RequestSponsorshipAvailable()
    {
        StartCoroutine(RequestSponsorshipAvailableRoutine());
    }
    #endregion

}
