/*
 * Filters and orders line-planning entries for the base FilterHandler, driven by the footer's
 * country and duration selectors. Each selector change is stored and ApplyFilter runs again, but
 * only when the value has changed. PrepareForFilter narrows the list by duration and reachability,
 * FilterByCategory keeps one destination country, and FilterByType sorts by the chosen button.
 * SortableLinePlanning wraps each line and reports the destination country as its category.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using APIJSON.BFA_LINE;

public class LinePlanningFilterHandler : FilterHandler<SortableLinePlanning>
{
    private FooterSelectDurationButton.Duration _currentDuration;
    private int _destinationCountryId = -1;

    public LinePlanningFilterHandler()
    {
        // These are static events, so RemoveListeners must detach the handlers explicitly.
        FooterSelectCountryButton.OnCountryChanged += OnCountryChanged;
        FooterSelectDurationButton.OnDurationChanged += OnDurationChanged;
    }

    ~LinePlanningFilterHandler()
    {
        FooterSelectCountryButton.OnCountryChanged -= OnCountryChanged;
        FooterSelectDurationButton.OnDurationChanged -= OnDurationChanged;
    }

    public override void RemoveListeners()
    {
        base.RemoveListeners();
        FooterSelectCountryButton.OnCountryChanged -= OnCountryChanged;
        FooterSelectDurationButton.OnDurationChanged -= OnDurationChanged;
    }

    private void OnCountryChanged(int countryId)
    {
        // A repeated selection skips the filter pass.
        if (_destinationCountryId == countryId)
            return;

        _destinationCountryId = countryId;
        ApplyFilter();
    }

    private void OnDurationChanged(FooterSelectDurationButton.Duration duration)
    {
        if (_currentDuration == duration)
            return;

        _currentDuration = duration;
        ApplyFilter();
    }

    /// <summary>
    /// Permet de filter les élément hors de liste de base
    /// </summary>
    /// <param name="content"></param>
    /// <returns></returns>
    protected override List<SortableLinePlanning> PrepareForFilter(List<SortableLinePlanning> content)
    {
        // With no duration chosen, the list is returned whole, which includes unreachable lines.
        if (_currentDuration == null)
            return content;

        // Both bounds are inclusive: with 60 to 120, a duration of 120 is kept and 121 is dropped,
        // and only reachable lines are kept.
        return content.Where(arg => arg.LineInfo.duration >= _currentDuration.MinimumDuration
            && arg.LineInfo.duration <= _currentDuration.MaximumDuration && arg.LineInfo.reachable).ToList();
    }

    protected override List<SortableLinePlanning> FilterByCategory(List<SortableLinePlanning> content)
    {
        // -1 stands for no country selected, which is also the start value.
        if (_destinationCountryId == -1)
            return content;

        return content.Where(arg => arg.GetCategory() == _destinationCountryId).ToList();
    }
    
    /// <summary>
    /// recherche le content selon sa caractéristique propre associé à son type
    /// </summary>
    /// <param name="content"></param>
    /// <returns></returns>
    protected override List<SortableLinePlanning> FilterByType(List<SortableLinePlanning> content)
    {
        // LINQ ordering is stable, so tied entries keep their previous order; a type outside these
        // cases leaves the list as it is.
        switch (typeFilter)
        {
            //Ouverture récente
            case TypeButton.FirstTypeButton:
                content = content.OrderByDescending(arg => arg.LineInfo.openingDate).ToList();
                break;
            //Durée
            case TypeButton.SecondTypeButton:
                content = content.OrderByDescending(arg => arg.LineInfo.duration).ToList();
                break;
            case TypeButton.ThirdTypeButton:
                content = content.OrderBy(arg => arg.LineInfo.duration).ToList();
                break;

            case TypeButton.FourthTypeButton:
                // GetName starts with the line name, so this orders by line name first, then by
                // airport, then by country.
                content = content.OrderBy(arg => arg.GetName()).ToList();
                break;
            //Rname
            case TypeButton.FifthTypeButton:
                content = content.OrderByDescending(arg => arg.GetName()).ToList();
                break;
            //Eco
            case TypeButton.SixthTypeButton:
                // currentDay must be a valid index into remainingDemand, or these demand sorts
                // throw.
                content = content.OrderByDescending(arg => arg.LineInfo.remainingDemand[arg.currentDay].eco).ToList();
                break;
            //Business
            case TypeButton.SeventhTypeButton:
                content = content.OrderByDescending(arg => arg.LineInfo.remainingDemand[arg.currentDay].business).ToList();
                break;
            //First
            case TypeButton.EighthTypeButton:
                content = content.OrderByDescending(arg => arg.LineInfo.remainingDemand[arg.currentDay].first).ToList();
                break;
            //Cargo
            case TypeButton.NinethTypeButton:
                content = content.OrderByDescending(arg => arg.LineInfo.remainingDemand[arg.currentDay].cargo).ToList();
                break;
        }
        return content;
    }
}

[Serializable]
public class SortableLinePlanning : SortableContent
{
    public LineInfoAgenda LineInfo;
    /// <summary>
    /// each day has his own demand, then this variable contain the index of day that should be used from remainingDemand array
    /// </summary>
    public int currentDay;
    
    public SortableLinePlanning(LineInfoAgenda lineInfo)
    {
        LineInfo = lineInfo;
    }
    
    public override string GetName()
    {
        return LineInfo.name + " - " + LineInfo.airportName + " - " + LineInfo.nameCountryDestination;
    }

    public override int GetID()
    {
        return LineInfo.id;
    }

    public override int GetCategory()
    {
        // FilterByCategory compares against this destination country id.
        return LineInfo.idCountryDestination;
    }
}
