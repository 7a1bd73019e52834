/*
 * Shows the player's hubs from the loaded hub list in one of two layouts, vertical or horizontal.
 * The starting layout comes from the saved per-popup display preference. The footer switch
 * button's static event can flip it, which both rebuilds the list and saves the new choice.
 * Switching hides and clears the old grid, shows the other one and recreates every hub element. A
 * coroutine then waits a frame, repositions the grid and reveals the elements once repositioning
 * reports back.
 */
using System.Collections;
using System.Collections.Generic;
using Helper;
using JetBrains.Annotations;
using UnityEngine;
using HubAPI = APIJSON.BFA_HUBS.Hub;

public class PlanningHubSelection : AMPopupStandard
{
  
    /// <summary>
    /// Index 0 holds the vertical layout and index 1 the horizontal one.
    /// </summary>
    [SerializeField] private ListData[] _listData;
    
    private ListData _currentListData;
    
    private HubAPI[] _hubs;

    protected override void SetFooter()
    {
        footerStyle = "vignette_liste";
        base.SetFooter();
    }

    public override void Init()
    {
        base.Init();

        _hubs = LoadingHandler.Hubs.hubList;
        
        SelectPlanningHubModeData(SettingsPlayerPrefs.GetPopupDisplayPreference(GetType().Name));
        
        for (int i = 0; i < savedFooter.Count; i++)
        {
            // The footer switch is set on when the saved layout is vertical, matching the
            // true-means-vertical rule in OnDisplayChanged.
            if (savedFooter[i].GetType() == typeof(FooterSwitchDisplayButton))
            {
                ((FooterSwitchDisplayButton) savedFooter[i]).ForceState(SettingsPlayerPrefs.GetPopupDisplayPreference(GetType().Name) == ListData.DisplayMode.Vertical);
            }
        }

        FooterSwitchDisplayButton.OnDisplayChanged += OnDisplayChanged;
    }
    
    public override void StartAfterReset()
    {
        base.StartAfterReset();
        // GoBackward removes this subscription, so it is added again when the popup resumes after
        // a reset.
        FooterSwitchDisplayButton.OnDisplayChanged += OnDisplayChanged;
    }

    public override void GoBackward()
    {
        base.GoBackward();
        FooterSwitchDisplayButton.OnDisplayChanged -= OnDisplayChanged;
    }

    private void OnDestroy()
    {
        FooterSwitchDisplayButton.OnDisplayChanged -= OnDisplayChanged;
    }
    
    private void OnDisplayChanged(bool state)
    {
        SelectPlanningHubModeData(state ? ListData.DisplayMode.Vertical : ListData.DisplayMode.Horizontal);
        SettingsPlayerPrefs.SavePopupDisplayPreference(GetType().Name, state ? ListData.DisplayMode.Vertical : ListData.DisplayMode.Horizontal);
    }
    
    private void SelectPlanningHubModeData(ListData.DisplayMode displayMode)
    {
        // The previous grid is made invisible and emptied so that only the newly chosen layout
        // shows hubs.
        if (_currentListData != null)
        {
            var panel = _currentListData.Grid.G_ScrollView.GetComponent<UIPanel>();
            panel.alpha = 0;
            _currentListData.Grid.Clear();
        }

        _currentListData = displayMode == ListData.DisplayMode.Vertical ? _listData[0] : _listData[1];

        var vPanel = _currentListData.Grid.G_ScrollView.GetComponent<UIPanel>();
        vPanel.alpha = 1;
        
        LoadHubs(_hubs);
    }

    private void LoadHubs(HubAPI[] hubs)
    {
        foreach (var listHub in hubs)
        {
            var hubElement = _currentListData.Grid.AddGameObject<PlanningHubElement>(_currentListData.ItemPrefab);
            hubElement.Key.Init(listHub);
        }                    
        StartCoroutine(RefreshScrollView(_currentListData.Grid));
        
    }

    private IEnumerator RefreshScrollView(GridWithScrollView grid)
    {
        // One frame passes before repositioning so the freshly added elements are in place.
        yield return null;
        grid.G_Grid.onReposition += ShowItemsAfterLoading;
        grid.G_Grid.Reposition();
        grid.ResetPosition();
    }
    
    private void ShowItemsAfterLoading()
    {
       foreach (var hubElement in _currentListData.Grid.G_Grid.GetComponentsInChildren<PlanningHubElement>())
       {
           hubElement.EndLoading();
       }
       
    }
    
    [UsedImplicitly]
    public PlanningHubSelection()
    {
    }

}
