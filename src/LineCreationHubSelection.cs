/*
 * Popup that adds one LineCreationHubElement per hub in LoadingHandler.Hubs.hubList to its grid,
 * then repositions the grid once after every child is added.
 */
using APIJSON.BFA_HUBS;
using UnityEngine;

public class LineCreationHubSelection : AMPopupStandard
{
    public UIGrid grid;
    public GameObject hubPrefab;
    private Hub[] _hubs;

    public override void Init()
    {
        base.Init();
        _hubs = LoadingHandler.Hubs.hubList;
        LoadHubs(_hubs);
    }
    
    private void LoadHubs(Hub[] hubs)
    {
        foreach (var hub in hubs)
        {
            var instance = NGUITools.AddChild(grid.gameObject, hubPrefab);
            instance.GetComponent<LineCreationHubElement>().Init(hub);
        }

        grid.Reposition();
    }
}
