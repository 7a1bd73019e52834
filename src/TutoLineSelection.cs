/*
 * Lets the player pick and open a tutorial line from the chosen hub. Init falls back to the first
 * loaded hub when none is set, then requests lines for that hub and country; the reply fills the
 * grid sorted by category. Buying from an entry calls OpenLine. On success the result JSON is
 * saved to PlayerPrefs, where lineTuto reads demand from it, and a reward popup opens with Advance
 * as its callback, which moves on to the next slide. Each handler is removed before being added,
 * removes itself when called, and is removed again in Clean.
 */
using System.Linq;
using static AM; // AM is the API root class
using I2.Loc;
using UnityEngine;

public class TutoLineSelection : TutoGrid<LinePurchaseElement, APIJSON.LINE.OpenHubLineLine>
{
    #region BaseOverride Override

    public override void Init()
    {
        base.Init();
        // -1 marks that no hub was chosen yet.
        if (_myManager._hubId == -1)
        {
            _myManager._hubId = LoadingHandler.Hubs.hubList[0].id;
        }

        AMTools.AnalyticsTrackEvent("step13_3_airport");
        StartLoadLinesRequest();
    }

    #endregion

    #region Load lines

    void StartLoadLinesRequest()
    {
        FullScreenLoader.InfiniteLoader.StaticBeginLoading();
        // Removing first keeps a single subscription when the retry action calls this again.
        AM.API.Lines.OnLinesCountryRequestFinished -= OnLinesFinished;
        AM.API.Lines.OnLinesCountryRequestFinished += OnLinesFinished;
        AM.API.Lines.RequestLinesCountry(_myManager._hubId, _myManager._countryId);
        // The retry action reruns this same request.
        SetRetryAction(StartLoadLinesRequest);
    }

    void OnLinesFinished(APIJSON.LINE.OpenHubLine openHubLine)
    {
        AM.API.Lines.OnLinesCountryRequestFinished -= OnLinesFinished;

        if (openHubLine.status == 0)
        {
            FullScreenLoader.InfiniteLoader.StaticEndLoading();
            ErrorPopup.DisplayErrorFromServer(openHubLine);
            warning.SetActive(true);
            return;
        }

        FullScreenLoader.InfiniteLoader.StaticEndLoading();

        var check = AMTools.IsNullEmpty(openHubLine.list);
        warning.SetActive(check);

        if (!check)
        {
            var arrayLines = openHubLine.list;
            // Highest category first; each line's sorted index is passed to CreateItem.
            arrayLines = arrayLines.OrderByDescending(hub => hub.category).ToArray();

            for (int i = 0; i < arrayLines.Length; i++)
            {
                CreateItem(arrayLines[i], i);
            }

            UpdateGrid();
        }
    }

    #endregion

    #region Request Line Purchase

    protected override void RequestBuyFromEntry(APIJSON.LINE.OpenHubLineLine line)
    {
        base.RequestBuyFromEntry(line);

        // Held until OnLineOpened, which clears it before checking status, so both outcomes
        // release it.
        AndroidExit.DoNotClose = true;
        FullScreenLoader.InfiniteLoader.StaticBeginLoading();

        AM.API.Lines.OnLineOpened -= OnLineOpened;
        AM.API.Lines.OnLineOpened += OnLineOpened;
        AM.API.Lines.OpenLine(_myManager._hubId, line.iata);
        // The retry reuses the same line captured by the lambda.
        SetRetryAction(() => RequestBuyFromEntry(line));
    }

    #endregion

    #region TutoLine

    /// <summary>
    /// Each read re-parses the JSON saved by OnLineOpened and overwrites bufferNode. It returns a
    /// new LineTuto built from the eco, business, first and cargo demand.
    /// </summary>
    public static LineTuto lineTuto
    {
        get
        {
            bufferNode = JsonUtility.FromJson<APIJSON.LINE.LineProfileResult>(JsonLineTuto).line;
            return new LineTuto(new Demand(bufferNode.demand.eco, bufferNode.demand.bus,
                bufferNode.demand.first, bufferNode.demand.cargo));
        }
    }

    static string JsonLineTuto
    {
        get { return PlayerPrefs.GetString("TutoLineSave"); }
        set { PlayerPrefs.SetString("TutoLineSave", value); }
    }

    static APIJSON.LINE.LineProfile bufferNode;

    #endregion

    void OnLineOpened(SimpleJSON.JSONNode node)
    {
        APIJSON.LINE.LineProfileResult json = JsonUtility.FromJson<APIJSON.LINE.LineProfileResult>(node.ToString());
        AM.API.Lines.OnLineOpened -= OnLineOpened;
        AndroidExit.DoNotClose = false;

        if (json.status == 0)
        {
            FullScreenLoader.InfiniteLoader.StaticEndLoading();
            ErrorPopup.DisplayErrorFromServer(json);

            return;
        }

        FullScreenLoader.InfiniteLoader.StaticEndLoading();

        hasPurchased = true;
        HidePopup();
        // Persisted so lineTuto can rebuild the demand after this popup is gone.
        JsonLineTuto = JsonUtility.ToJson(json);
        RewardPopupManager.ShowReward(RewardPopupManager.RewardType.TutoLine,
            Advance);
        
        AMTools.AnalyticsTrackEvent("step13_4_reward");
        SophiaHelp.Instance.Display(SophiaHelp.DialogType.Top);
    }

    protected override void Clean()
    {
        base.Clean();

        AM.API.Lines.OnLinesCountryRequestFinished -= OnLinesFinished;
        AM.API.Lines.OnLineOpened -= OnLineOpened;
    }

    public override void SetSophia()
    {
        SophiaHelp.Instance.Display(SophiaHelp.DialogType.Top,
            LocalizationManager.GetTermTranslation("Popup/Tuto/LineSelection/Sophia"), null, 80.0f);
    }

    public override void Advance()
    {
        RewardPopupManager.CloseBigReward();
        _myManager.GoToNextSlide(true, false);
    }
}
