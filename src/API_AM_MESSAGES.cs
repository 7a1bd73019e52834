/*
 * Sends the player's messaging requests to the game server (send, mark as read, paged inbox and
 * sent lists, unread check, recipient autocomplete) and reports the results through events. Each
 * public method forwards to a private routine that builds a URL from the base URL and player id,
 * passes it through the access-token check, and gives an API_Request the handler to call plus a
 * Hashtable of the arguments. Handlers parse the response, raise the matching event only when it
 * has subscribers, and log timing through AM.SendEvent. On an unauthorized response a handler asks
 * AM.API.User to refresh the token and then repeats the public call with the arguments read back
 * from the Hashtable.
 */
using APIWebRequest = API_Response; // the newer name of the response
using APIJSON.MESSAGES;
using SimpleJSON;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;

// Manage all HTTP requests made in the game and relative to MESSANGING

public class API_AM_MESSAGES : MonoBehaviour
{
    #region Delegates

    /// <summary>
    /// Autocomplete and unread results reach listeners as raw SimpleJSON nodes, while the inbox and
    /// sent lists arrive as typed MessageIncome and MessageOutcome objects.
    /// </summary>
    public delegate void OnAutocompleteFinishedHandler(JSONNode json);
    public delegate void OnHasUnreadMessagesFinishedHandler(JSONNode json);
    public delegate void OnIncomeMessagesFinishedHandler(MessageIncome incomeMessage);
    public delegate void OnMailMarkAsReadedFinishedHandler();
    public delegate void OnMailSendedFinishedHandler();
    public delegate void OnOutcomeMessagesFinishedHandler(MessageOutcome outcomeMessage);
    public delegate void OnRecipientNotFoundHandler();
    public delegate void OnMailSendFailedHandler(string message);

    #endregion Delegates

    #region Requests Timers

    /// <summary>
    /// Time.time at which the latest request of each kind started; the matching handler subtracts
    /// it from Time.time to get the duration sent to AM.SendEvent. With one field per kind, a
    /// second request started before the first answers overwrites the start time.
    /// </summary>
    float requestStartIncomeMessages;
    float requestStartHasUnreadMessages;
    float requestStartSendMessage;
    /// <summary>
    /// If a coroutine is stored here, AutoComplete stops it before a new lookup, and every handled
    /// autocomplete response sets the field back to null.
    /// </summary>
    private IEnumerator autoComplete_CR = null;

    #endregion Requests Timers

    #region Events

    /// <summary>
    /// Raised when the server answers a sent message with a non-zero status.
    /// </summary>
    public event OnMailSendedFinishedHandler OnMailSended;

    /// <summary>
    /// Raised instead of OnMailSendFailed when the server's failure message is
    /// message.recipientNotFound.
    /// </summary>
    public event OnRecipientNotFoundHandler OnRecipientNotFound;

    /// <summary>
    /// Receives fullErrorMessage from the response when it is non-empty, otherwise the short
    /// message field.
    /// </summary>
    public event OnMailSendFailedHandler OnMailSendFailed;

    public event OnMailMarkAsReadedFinishedHandler OnMailMarkAsReadedRequestFinished;

    public event OnIncomeMessagesFinishedHandler OnIncomeMessagesRequestFinished;

    public event OnOutcomeMessagesFinishedHandler OnOutcomeMessagesRequestFinished;

    public event OnHasUnreadMessagesFinishedHandler OnHasUnreadMessagesRequestFinished;

    public event OnAutocompleteFinishedHandler OnAutocompleteFinished;

    #endregion Events

    #region Send Message

    /// <summary>
    /// mailID goes to the server as messageId; the same four values are kept in the Hashtable so
    /// that an unauthorized reply can repeat this call unchanged.
    /// </summary>
    public void SendMessage(int airlineID, string subject, string content, int mailID)
    {
        SendMessageRoutine(airlineID, subject, content, mailID);
    }

    private void SendMessageRoutine(int airlineID, string subject, string content, int mailID)
    {
        requestStartSendMessage = Time.time;

        string url = AM.API.User.CheckAccessToken(API_AM_Info.BASE_URL + "/" + API_AM_Info._id_player + "/message/send?access_token=");

        Debug.Log("SendMessage:" + url);

        Hashtable passedParams = new Hashtable();

        Debug.Log("Airline ID:" + airlineID + " /// Subject:" + subject + " /// Content:" + content);

        // These keys serve as the form field names in the POST body built by AM.CreateFormLegacy
        // and as the lookup keys the handler uses for a retry, so renaming one means changing both
        // places.
        passedParams.Add("recipientId", airlineID);
        passedParams.Add("subject", subject);
        passedParams.Add("content", content);
        passedParams.Add("messageId", mailID);

        // HandleSendMessageDelegate is given the response together with this same passedParams;
        // the local variable is not read again.
        var www = new API_Request(UnityWebRequest.Post(url, AM.CreateFormLegacy(passedParams)), this, HandleSendMessageDelegate, passedParams);
    }

    private void HandleSendMessageDelegate(API_Response response, Hashtable passedParams)
    {
        if (response.state == APIWebRequest.State.SUCCESS)
        {
            JSONNode resultNode = SimpleJSON.JSON.Parse(response.responseMessage);
            Debug.Log(resultNode.ToString());

            // A successful HTTP reply can still carry status 0, which is the server's failure
            // signal; any other status counts as sent. Example:
            // {"status":0,"message":"message.recipientNotFound"} raises only OnRecipientNotFound,
            // without calling AM.RequestFailed.
            if (resultNode["status"].AsInt == 0)
            {
                if (resultNode["message"].Value == "message.recipientNotFound")
                {
                    RecipientNotFound();
                }
                else
                {
                    AM.RequestFailed("SendMessage", resultNode["message"].Value, passedParams);
                    // Prefers the longer fullErrorMessage; if it is missing or empty, the short
                    // message code is passed instead.
                    MailSendFailed(!string.IsNullOrEmpty(resultNode["fullErrorMessage"].Value) ? resultNode["fullErrorMessage"].Value : resultNode["message"].Value);
                }
            }
            else
            {
                MailSended();
                // The elapsed time is measured from SendMessageRoutine; a request started at 12.0
                // and answered at 12.8 logs 0.8.
                AM.SendEvent("SendMessage", Time.time - requestStartSendMessage);
            }
        }
        else
        {
            Debug.Log(response.responseMessage);
            AM.RequestFailed("SendMessage", response.responseMessage, passedParams);
            // Only an unauthorized failure is retried; other transport errors are logged and
            // reported, and no event reaches listeners.
            if (response.isUnauthorized())
            {
                // The Hashtable holds boxed ints, so the (int) casts unbox the recipient and
                // message ids stored by SendMessageRoutine; going back through the public method
                // also resets the request timer.
                AM.API.User.Refresh(() => SendMessage((int)passedParams["recipientId"], passedParams["subject"].ToString(), passedParams["content"].ToString(), (int)passedParams["messageId"]));
            }
        }
    }

    private void MailSended()
    {
        // The null check skips the call when nobody has subscribed; the same pattern guards every
        // event raiser in this class.
        if (OnMailSended != null)
        {
            OnMailSended();
        }
    }

    private void RecipientNotFound()
    {
        if (OnRecipientNotFound != null)
        {
            OnRecipientNotFound();
        }
    }

    private void MailSendFailed(string message)
    {
        if (OnMailSendFailed != null)
        {
            OnMailSendFailed(message);
        }
    }

    #endregion Send Message

    #region Mark Mail As Read

    public void MarkMailAsReaded(int id)
    {
        MarkMailAsReadedRoutine(id);
    }

    private void MarkMailAsReadedRoutine(int id)
    {
        // The message id goes in the URL path and is also posted as the messageId form field.
        string url = AM.API.User.CheckAccessToken(API_AM_Info.BASE_URL + "/" + API_AM_Info._id_player + "/message/read/" + id + "?access_token=");

        Debug.Log("Message Readed:" + url);

        Hashtable passedParams = new Hashtable();

        passedParams.Add("messageId", id);

        var www = new API_Request(UnityWebRequest.Post(url, AM.CreateFormLegacy(passedParams)), this, HandleMarkMailAsReadedDelegate, passedParams);
    }

    private void HandleMarkMailAsReadedDelegate(API_Response response, Hashtable passedParams)
    {
        if (response.state == APIWebRequest.State.SUCCESS)
        {
            MailMarkAsReadedRequestFinished();
            // -1 is sent as the duration because this request keeps no start time.
            AM.SendEvent("MarkMailAsReaded", -1);
        }
        else
        {
            Debug.Log("Error in MarkMailAsReadedRoutine:" + response.responseMessage);
            AM.RequestFailed("MarkMailAsReaded", response.responseMessage, passedParams);
            if (response.isUnauthorized())
            {
                // Retries with the id stored in passedParams once the token refresh completes.
                AM.API.User.Refresh(() => MarkMailAsReaded((int)passedParams["messageId"]));
            }
        }
    }

    private void MailMarkAsReadedRequestFinished()
    {
        if (OnMailMarkAsReadedRequestFinished != null)
        {
            OnMailMarkAsReadedRequestFinished();
        }
    }

    #endregion Mark As Read

    #region Request Income Messages

    public void RequestIncomeMessages(int page)
    {
        RequestIncomeMessagesRoutine(page);
    }

    private void RequestIncomeMessagesRoutine(int page)
    {
        requestStartIncomeMessages = Time.time;

        // page is inserted into the path as given; no range check is made here.
        string url = AM.API.User.CheckAccessToken(API_AM_Info.BASE_URL + "/" + API_AM_Info._id_player + "/message/income/" + page + "?access_token=");

        Debug.Log("Income Messages:" + url);

        Hashtable passedParams = new Hashtable();

        passedParams.Add("page", page);

        var www = new API_Request(UnityWebRequest.Get(url), this, HandleIncomeMessagesDelegate, passedParams);
    }

    private void HandleIncomeMessagesDelegate(API_Response response, Hashtable passedParams)
    {
        if (response.state == APIWebRequest.State.SUCCESS)
        {
            // JsonUtility fills the MessageIncome fields whose names match the JSON keys; the
            // result goes to listeners without any status check.
            MessageIncome resultNode = JsonUtility.FromJson<MessageIncome>(response.responseMessage);

            IncomeMessagesRequestFinished(resultNode);

            AM.SendEvent("IncomeMessages", Time.time - requestStartIncomeMessages);
        }
        else
        {
            Debug.Log("Error in RequestIncomeMessagesRoutine:" + response.responseMessage);
            // null is passed instead of passedParams, so the page number is not reported with the
            // failure, though it is still read back for the retry below.
            AM.RequestFailed("IncomeMessages", response.responseMessage, null);
            if (response.isUnauthorized())
            {
                AM.API.User.Refresh(() => RequestIncomeMessages((int)passedParams["page"]));
            }
        }
    }

    private void IncomeMessagesRequestFinished(MessageIncome incomeMessage)
    {
        if (OnIncomeMessagesRequestFinished != null)
        {
            OnIncomeMessagesRequestFinished(incomeMessage);
        }
    }

    #endregion Request Inocme Messages

    #region Request Outcome Messages

    public void RequestOutcomeMessages(int page)
    {
        RequestOutcomeMessagesRoutine(page);
    }

    private void RequestOutcomeMessagesRoutine(int page)
    {
        // Shares requestStartIncomeMessages with the inbox request, so when both are in flight the
        // duration logged for each is measured from whichever started last.
        requestStartIncomeMessages = Time.time;

        string url = AM.API.User.CheckAccessToken(API_AM_Info.BASE_URL + "/" + API_AM_Info._id_player + "/message/outcome/" + page + "?access_token=");

        Debug.Log("Outcome Messages:" + url);

        Hashtable passedParams = new Hashtable();

        passedParams.Add("page", page);

        var www = new API_Request(UnityWebRequest.Get(url), this, HandleOutcomeMessagesDelegate, passedParams);
    }

    private void HandleOutcomeMessagesDelegate(API_Response response, Hashtable passedParams)
    {
        if (response.state == APIWebRequest.State.SUCCESS)
        {
            // Deserialized the same way as the inbox page, into MessageOutcome, and passed on
            // without a status check.
            MessageOutcome resultNode = JsonUtility.FromJson<MessageOutcome>(response.responseMessage);

            OutcomeMessagesRequestFinished(resultNode);

            AM.SendEvent("OutcomeMessages", Time.time - requestStartIncomeMessages);
        }
        else
        {
            Debug.Log("Error in RequestOutcomeMessagesRoutine:" + response.responseMessage);
            AM.RequestFailed("OutcomeMessages", response.responseMessage, null);
            if (response.isUnauthorized())
            {
                AM.API.User.Refresh(() => RequestOutcomeMessages((int)passedParams["page"]));
            }
        }
    }

    private void OutcomeMessagesRequestFinished(MessageOutcome outcomeMessage)
    {
        if (OnOutcomeMessagesRequestFinished != null)
        {
            OnOutcomeMessagesRequestFinished(outcomeMessage);
        }
    }

    #endregion Request Outcome Messages

    #region Has Unread Messages

    public void HasUnreadMessages()
    {
        HasUnreadMessagesRoutine();
    }

    private void HasUnreadMessagesRoutine()
    {
        requestStartHasUnreadMessages = Time.time;

        // This request takes no arguments, so the handler gets null for passedParams and the retry
        // below calls HasUnreadMessages with nothing.
        string url = AM.API.User.CheckAccessToken(API_AM_Info.BASE_URL + "/" + API_AM_Info._id_player + "/message/unread?access_token=");

        var www = new API_Request(UnityWebRequest.Get(url), this, HandleHasUnreadMessagesDelegate, null);
    }

    private void HandleHasUnreadMessagesDelegate(API_Response response, Hashtable passedParams)
    {
        if (response.state == APIWebRequest.State.SUCCESS)
        {
            JSONNode resultNode = SimpleJSON.JSON.Parse(response.responseMessage);

            // The parsed node is passed on unchanged; listeners read the unread information from
            // it themselves.
            HasUnreadMessagesRequestFinished(resultNode);

            AM.SendEvent("HasUnreadMessages", Time.time - requestStartHasUnreadMessages);
        }
        else
        {
            Debug.Log("Error in HasUnreadMessagesRoutine:" + response.responseMessage);
            AM.RequestFailed("HasUnreadMessages", response.responseMessage, null);
            if (response.isUnauthorized())
            {
                AM.API.User.Refresh(() => HasUnreadMessages());
            }
        }
    }

    private void HasUnreadMessagesRequestFinished(JSONNode json)
    {
        if (OnHasUnreadMessagesRequestFinished != null)
        {
            OnHasUnreadMessagesRequestFinished(json);
        }
    }

    #endregion Has unread messages

    #region Autocomplete

    public void AutoComplete(string input)
    {
        if (autoComplete_CR != null)
        {
            StopCoroutine(autoComplete_CR);
            autoComplete_CR = null;
        }
        // The input is URL-escaped because it becomes a path segment, so characters such as spaces
        // and slashes cannot break the URL.
        AutocompleteRoutine(WWW.EscapeURL(input));
    }

    private void AutocompleteRoutine(string input)
    {
        string url = AM.API.User.CheckAccessToken(API_AM_Info.BASE_URL + "/" + API_AM_Info._id_player + "/message/autocomplete/" + input + "?access_token=");

        Debug.Log(url);

        Hashtable passedParams = new Hashtable();

        // Stores the already escaped text, which is the value the retry passes back to
        // AutoComplete.
        passedParams.Add("input", input);

        var www = new API_Request(UnityWebRequest.Get(url), this, HandleAutocompleteDelegate, passedParams);
    }

    private void HandleAutocompleteDelegate(API_Response response, Hashtable passedParams)
    {
        if (response.state == APIWebRequest.State.SUCCESS)
        {
            JSONNode resultNode = SimpleJSON.JSON.Parse(response.responseMessage);

            AutocompleteFinished(resultNode);
        }
        else
        {
            Debug.Log(response.responseMessage);
            AM.RequestFailed("Autocomplete", response.responseMessage, null);
            if (response.isUnauthorized())
            {
                AM.API.User.Refresh(() => AutoComplete(passedParams["input"].ToString()));
            }
        }
        // Runs after both success and failure, so autoComplete_CR is null after every handled
        // response.
        autoComplete_CR = null;
    }

    private void AutocompleteFinished(JSONNode json)
    {
        if (OnAutocompleteFinished != null)
        {
            OnAutocompleteFinished(json);
        }
    }

    #endregion Autocomplete
}
