/*
 * Shows one line's efficiency popup. InitWithParams requests the line's efficiency from the
 * server. The callback plots each day's average filling percentage, colours each point and day
 * label by percentage band, and adds one element per aircraft to a grid. Toggling a demand class
 * recomputes every day's average over the enabled classes and redraws through a restartable
 * coroutine. Later redraws read fillingByDay, which is stored by the efficiency callback. The
 * action buttons hide actionsCloseObject and open other popups with this line's id or the last
 * hub's id.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class LineEfficiencyUpdater : AMPopupStandard
{
    public WMG_Axis_Graph paxDaysGraph;
    public WMG_Series paxPerDay;
    public Color goodDay;
    public Color badDay;
    public Color midgoodDay;
    public Color midBadDay;

    public GameObject planeGrid;
    public GameObject planePrefab;

    public GameObject actionsCloseObject;

    public UIEventTrigger buyAircraft;
    public UIEventTrigger scheduleLine;
    public UIEventTrigger manageRate;

    public UILabel lineTitle;
    public GameObject aucunAvionLabel;

    /// <summary>
    /// Index order matters: ComputePaxPercent maps filter 0 to eco, 1 to bus, 2 to first and 3 to
    /// cargo. Every enabled filter still counts in the divisor.
    /// </summary>
    [SerializeField] private DemandFilter[] demandFilters;
    public UILabel AircraftTypeFilterLabel;

    [System.Serializable]
    private class DemandFilter
    {
        public string name;
        public UIToggle toggle;
        /// <summary>
        /// Updated only after FilterChanged accepts a toggle change, so it can briefly lag behind
        /// toggle.value.
        /// </summary>
        public bool isEnable = true;
    }

    bool isLoading = false;

    APIJSON.LINE.LineProfile lineProfile;
    APIJSON.LINE.FillingByDay[] fillingByDay;
    APIJSON.HUBS.Hubs lastHub;

    /// <summary>
    /// Divisor for graph headroom: the y maximum is max + max / percentOffsetMaxY. With 10 and a
    /// day peak of 80, the axis tops at 88.
    /// </summary>
    public float percentOffsetMaxY = 10.0f;

    public override void SetParameters()
    {
        base.SetParameters();

        for (int i = 0; i < demandFilters.Length; i++)
        {
            // A per-iteration copy, so each lambda captures its own filter rather than the loop
            // variable's final value.
            int indice = i;

            EventDelegate.Add(demandFilters[indice].toggle.onChange, () => { FilterChanged(demandFilters[indice]); });
        }

        EventDelegate.Add(buyAircraft.onClick, GoToBuy);
        EventDelegate.Add(scheduleLine.onClick, GoToSchedule);
        EventDelegate.Add(manageRate.onClick, GoToRating);

        paxDaysGraph.graphTitleString = I2.Loc.LocalizationManager.GetTermTranslation("Popup/PopupLineEfficiency/GraphTitle");
        AircraftTypeFilterLabel.text =
            I2.Loc.LocalizationManager.GetTermTranslation(
                "Popup/PopupLineEfficiency/AvionFilter/TitleGlobal");
    }

    public override void InitWithParams(Hashtable hash)
    {
        base.InitWithParams(hash);

        lineProfile = hash["lineProfile"] as APIJSON.LINE.LineProfile;
        lastHub = hash["lastHub"] as APIJSON.HUBS.Hubs;

        lineTitle.text = lineProfile.name;

		isLoading = true;

		// Spawns the loading indicator only if none exists yet. OnLineEfficiencyFinished destroys
		// it.
		if (_indicator == null)
			_indicator = AMTools.SpawnLoadingPrefab(PrefabLoading, gameObject, 1);
			
		AM.API.User.OnBadConnection += HandleOnBadConnection;
        
        // Subscribes before sending the request so the result cannot arrive unobserved.
        AM.API.Lines.OnLineEfficiencyFinished += OnLineEfficiencyFinished;
        AM.API.Lines.RequestLineEfficiency(lineProfile.id);
    }

    private void OnLineEfficiencyFinished(APIJSON.LINE.LineEfficiencyResult result)
    {
        // Both handlers are removed first, so each request's result is handled once.
        AM.API.Lines.OnLineEfficiencyFinished -= OnLineEfficiencyFinished;
		AM.API.User.OnBadConnection -= HandleOnBadConnection;
		
        // Kept in a field because FilterChanged later redraws from it without a new request.
        fillingByDay = result.fillingByDay;
        UpdateScheme(fillingByDay);
        CreatePlanes(result.aircrafts);

        if (_indicator != null)
            AMTools.DestroyIndicator(_indicator.transform.parent.gameObject);
    }

    void CreatePlanes(APIJSON.LINE.Aircraft[] aircrafts)
    {
        // An empty aircraft array only shows the placeholder label. The loop below then adds
        // nothing.
        if (aircrafts.Length == 0)
        {
            aucunAvionLabel.SetActive(true);
        }
        else
        {
            aucunAvionLabel.SetActive(false);
        }

        for (int i = 0; i < aircrafts.Length; i++)
        {
            GameObject plane = NGUITools.AddChild(planeGrid, planePrefab);
            plane.GetComponent<LineEfficiencyPlane>().Initialize(aircrafts[i], lineProfile.id);
        }
        // Repositioned once, after all children are added.
        planeGrid.GetComponent<UIGrid>().Reposition();
    }
    
    private void FilterChanged(DemandFilter demandFilter)
    {
        // Counts the filters enabled before this change, since isEnable has not been updated yet.
        int nbEnable = 0;
        for (int i = 0; i < demandFilters.Length; i++)
        {
            if (demandFilters[i].isEnable)
                nbEnable++;
        }

        // Refuses to disable the last enabled filter. If only eco is on and the user unchecks it,
        // nbEnable is 1, so the toggle is forced back on and nothing is redrawn. This keeps
        // ComputePaxPercent's divisor above zero.
        if (nbEnable <= 1 && !demandFilter.toggle.value)
        {
            // With NGUI's Set(state, notify), false skips onChange, so this handler is not
            // re-entered.
            demandFilter.toggle.Set(true, false);
            return;
        }

        demandFilter.isEnable = demandFilter.toggle.value;
        nbEnable = 0;
        for (int i = 0; i < demandFilters.Length; i++)
        {
            if (demandFilters[i].isEnable)
                nbEnable++;
        }
        // The label reads global only when every filter is enabled, and custom otherwise.
        if (nbEnable == demandFilters.Length)
        {
            AircraftTypeFilterLabel.text =
                I2.Loc.LocalizationManager.GetTermTranslation(
                    "Popup/PopupLineEfficiency/AvionFilter/TitleGlobal");
        }
        else
        {
            AircraftTypeFilterLabel.text =
                I2.Loc.LocalizationManager.GetTermTranslation(
                    "Popup/PopupLineEfficiency/AvionFilter/TitleCustom");
        }

        UpdateAllPax();
    }

    void UpdateScheme(APIJSON.LINE.FillingByDay[] fillingByDay)
    {
        paxPerDay.areaShadingAxisValue = 0.3f;
        StartCoroutine(WaitBeforeUpdateXLabels(fillingByDay));
    }


    /// <summary>
    /// First draw. Points are appended, and the later redraw overwrites them by index, so this must
    /// run first. The day count comes from the graph's x-axis labels, so fillingByDay needs at
    /// least that many entries.
    /// </summary>
    IEnumerator WaitBeforeUpdateXLabels(APIJSON.LINE.FillingByDay[] fillingByDay)
    {
        int maxPercent = 0;
        for (int i = 0; i < paxDaysGraph.xAxisLabels.Count; i++)
        {
            int percentDemande = ComputePaxPercent(fillingByDay[i].percentages);
            if (percentDemande > maxPercent)
                maxPercent = percentDemande;
            paxPerDay.pointValues.Add(new Vector2(0, percentDemande));
            paxDaysGraph.xAxisLabels[i] = fillingByDay[i].day;
        }

        // If every day is 0, the headroom sum is 0 and the axis falls back to 20. A peak of 50
        // with an offset of 10 gives 55.
        if (maxPercent + maxPercent / percentOffsetMaxY > 0)
            paxDaysGraph.yAxisMaxValue = maxPercent + maxPercent / percentOffsetMaxY;
        else
            paxDaysGraph.yAxisMaxValue = 20f;

        // Waits a frame before the loop below fetches the graph's point and label objects to
        // recolour them.
        yield return null;
        
        for (int i = 0; i < paxDaysGraph.xAxisLabels.Count; i++)
        {
            int percentDemande = ComputePaxPercent(fillingByDay[i].percentages);
            Color colorToSet = GetDayColor(percentDemande);

            paxPerDay.getPoints()[i].GetComponent<UISprite>().color = colorToSet;
            paxDaysGraph.getXAxisLabels()[i].objectToLabel.GetComponent<UILabel>().color = colorToSet;
        }

        // Waits another frame before suffixing the y labels.
        yield return null;

        for (int i = 0; i < paxDaysGraph.yAxisLabels.Count; i++)
        {
            // Appends to the existing text, so running this twice would double the suffix. It runs
            // only from UpdateScheme.
            paxDaysGraph.yAxisLabels[i] += " %";
        }
    }

    void UpdateAllPax()
    {
        // Stops a redraw still in progress, so rapid toggling cannot leave two coroutines writing
        // colours.
        if (updatePaxRoutine != null)
        {
            StopCoroutine(updatePaxRoutine);
        }
        updatePaxRoutine = UpdateAllPaxRoutine();
        StartCoroutine(updatePaxRoutine);
    }

    private IEnumerator updatePaxRoutine;

    IEnumerator UpdateAllPaxRoutine()
    {
        int maxPercent = 0;
        for (int i = 0; i < paxDaysGraph.xAxisLabels.Count; i++)
        {
            int percentDemande = ComputePaxPercent(fillingByDay[i].percentages);
            if (percentDemande > maxPercent)
                maxPercent = percentDemande;
            // Overwrites points by index, so it relies on the points WaitBeforeUpdateXLabels
            // added.
            paxPerDay.pointValues[i] = new Vector2(20, percentDemande);
            // Day labels stay fully transparent until the next frame recolours them.
            paxDaysGraph.getXAxisLabels()[i].objectToLabel.GetComponent<UILabel>().color = new Color(0, 0, 0, 0);
        }

        // Same headroom rule as the first draw, but an all-zero week falls back to 100 here.
        if (maxPercent + maxPercent / percentOffsetMaxY > 0)
            paxDaysGraph.yAxisMaxValue = maxPercent + maxPercent / percentOffsetMaxY;
        else
            paxDaysGraph.yAxisMaxValue = 100f;

        // One frame passes before the points and labels are recoloured.
        yield return null;

        for (int i = 0; i < paxDaysGraph.xAxisLabels.Count; i++)
        {
            int percentDemande = ComputePaxPercent(fillingByDay[i].percentages);
            Color colorToSet = GetDayColor(percentDemande);

            paxDaysGraph.getXAxisLabels()[i].objectToLabel.GetComponent<UILabel>().color = colorToSet;
            paxPerDay.getPoints()[i].GetComponent<UISprite>().color = colorToSet;
        }
    }
    

    Color GetDayColor(int dayPercentDemande)
    {
        // Bands: up to 25 is bad, 26–50 mid-bad, 51–75 mid-good, 76–125 good, and anything above
        // 125 is bad again. For example, 130 returns badDay.
        if (dayPercentDemande <= 25)
        {
            return badDay;
        }
        else if (dayPercentDemande <= 50)
        {
            return midBadDay;
        }
        else if (dayPercentDemande <= 75)
        {
            return midgoodDay;
        }
        else if (dayPercentDemande <= 125)
        {
            return goodDay;
        }
        else
        {
            return badDay;
        }
    }


    /// <summary>
    /// Averages the enabled classes and truncates toward zero. With eco 60 and bus 45 enabled, 105
    /// / 2 = 52.5 becomes 52.
    /// </summary>
    int ComputePaxPercent(APIJSON.LINE.Pax percentages)
    {
        int percentDemand = 0;
        int nbEnable = 0;

        for (int i = 0; i < demandFilters.Length; i++)
        {
            if (demandFilters[i].isEnable)
            {
                switch (i)
                {
                    case 0:
                        percentDemand += percentages.eco;
                        break;

                    case 1:
                        percentDemand += percentages.bus;
                        break;

                    case 2:
                        percentDemand += percentages.first;
                        break;

                    case 3:
                        percentDemand += percentages.cargo;
                        break;
                }

                nbEnable++;
            }
        }

        // nbEnable is at least 1 as long as one filter starts enabled, because FilterChanged never
        // turns off the last one.
        return (int) ((percentDemand * 1f) / (nbEnable * 1f));
    }

    public void ChangeListState(GameObject obj)
    {
        obj.SetActive(!obj.activeSelf);
    }

    void GoToRating()
    {
        actionsCloseObject.SetActive(false);

        Hashtable args = new Hashtable();
        // The rating popup receives the line id as a string under "line", while the schedule popup
        // gets the raw id under "id".
        args.Add("line", lineProfile.id.ToString());

        PopupOpener.HashOpenRatingManager(args);
    }

    void GoToBuy()
    {
        actionsCloseObject.SetActive(false);
        // Stores the hub id in a static field before opening the buying popup. lastHub must have
        // been supplied in InitWithParams.
        API_AM_Info.saveHubID = lastHub.id;
        PopupOpener.OpenAircraftBuying();
    }

    void GoToSchedule()
    {
        actionsCloseObject.SetActive(false);

        Hashtable args = new Hashtable();
        args.Add("id", lineProfile.id);

        PopupOpener.HashOpenPlaneAgenda(args);
    }

    public override void ReturnButtonUse()
    {
        AMPopupManager.ClosePopup();
    }

    void OnDestroy()
    {
        // Drops the callback in case the popup is destroyed before the result arrives.
        AM.API.Lines.OnLineEfficiencyFinished -= OnLineEfficiencyFinished;
    }
}
