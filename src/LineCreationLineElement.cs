/*
 * Line purchase row for line creation that adds a detail panel and an estimated round-trip time.
 * Init copies the base-formatted category, distance and tax into optional detail labels, along
 * with the raw price and the subsidy percentage. The SetRoundtrip overloads show "??" when there
 * is no aircraft model or its speed is zero. Otherwise they compute the time from line distance
 * and model speed.
 */
using System;
using System.Diagnostics;
using APIJSON.AIRCRAFTS;
using APIJSON.COUNTRY;
using APIJSON.LINE;
using UnityEngine;
using Debug = UnityEngine.Debug;

public class LineCreationLineElement : LinePurchaseElement
{
    [SerializeField] private UILabel _roundtripLabel;

    [Header("Details")] 
    [SerializeField] private UILabel _detailsCategoryNumber;
    [SerializeField] private UILabel _detailsDistanceLabel;
    [SerializeField] private UILabel _detailsRoundTripLabel;
    [SerializeField] private UILabel _detailsTaxLabel;
    [SerializeField] private UILabel _detailsRawPriceLabel;
    [SerializeField] private UILabel _detailsSubsidiesLabel;

    public void Init(Country country, OpenHubLineLine line, Model model)
    {
        base.Init(line, country.flagPath);

        if (_detailsCategoryNumber)
            _detailsCategoryNumber.text = lineCategory;

        if (_detailsDistanceLabel)
            _detailsDistanceLabel.text = distance;

        SetRoundtrip(line, model);

        if (_detailsTaxLabel)
            _detailsTaxLabel.text = tax;

        _detailsRawPriceLabel.text = AMTools.AddCurrencyAndFormat(line.price.raw, ":dollars:");
        _detailsSubsidiesLabel.text = line.price.subvention + "%";
    }
    
    private void SetRoundtrip(OpenHubLineLine line, Model model)
    {
        if (model == null)
        {
            SetRoundtrip();
            return;
        }
        
        SetRoundtrip(model, line.distance);
    }

    private void SetRoundtrip(Model aircraftModel, float lineDistance)
    {
        var aircraftModelSpeed = aircraftModel.speed;
        // A zero speed would divide by zero below, so "??" is shown instead.
        if (aircraftModelSpeed == 0)
        {
            SetRoundtrip();
            return;
        }
        
        // Each leg is the flight time plus 1200 s before and after, doubled, plus 2400 s. For
        // example, 1000 distance at speed 900 gives 4000 s of flight: (1200+4000+1200)*2+2400 =
        // 15200 s.
        var roundTripTime = (1200f + Mathf.Round(lineDistance / aircraftModelSpeed * 3600) + 1200f) * 2 + 2400f;

        // The time is rounded up to the next 15-minute multiple, so 15200 s (800 s past a
        // multiple) becomes 15300 s, shown as 04h15.
        if ((roundTripTime % (15f * 60f)) != 0)
            roundTripTime += (15f * 60f - (roundTripTime % (15f * 60f)));
        

        var time = TimeSpan.FromSeconds(roundTripTime);
        
        // Hours come from TotalHours floored, so times past a day read like 25h00 instead of
        // wrapping.
        SetRoundtrip(string.Format("{0:00}h{1:00}", Mathf.FloorToInt((float)time.TotalHours), time.Minutes));
    }

    /// <summary>
    /// With no argument the labels show "??"; the detail label is optional.
    /// </summary>
    private void SetRoundtrip(string roundtrip = "??")
    {
        _roundtripLabel.text = roundtrip;
        if (_detailsRoundTripLabel)
            _detailsRoundTripLabel.text = roundtrip;
    }
}
