/*
 * The static SetFilterTypes fills the list of the latest awakened instance and does nothing when
 * none exists. Every selection stores its id in the static FilterType and raises
 * OnFilterTypeChanged, even when the id repeats.
 */
using System.Collections.Generic;
using Helper;
using UnityEngine;

public class FooterSelectFilterTypeButton : FooterDynamicList
{
    public delegate void OnFilterTypeChangedHandler(int filterType);

    public static event OnFilterTypeChangedHandler OnFilterTypeChanged;

    public static int FilterType { get; private set; }

    static FooterSelectFilterTypeButton _instance;

    void Awake()
    {
        base.Awake();
        _instance = this;
    }

    void OnDestroy()
    {
        // Cleared on destroy so static calls stop reaching a destroyed instance.
        _instance = null;
        base.OnDestroy();
    }

    public static void SetFilterTypes(List<FooterFilterItemData> values)
    {
        if (_instance != null)
        {
            _instance.SetListValues(values);
        }
    }

    void FilterTypeChanged(int filterType)
    {
        FilterType = filterType;
        if (OnFilterTypeChanged != null)
        {
            OnFilterTypeChanged(filterType);
        }
    }

    protected override void ElementSelected()
    {
        FilterTypeChanged(GetCurrentDataId());
        base.ElementSelected();
    }
}
