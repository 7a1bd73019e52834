/*
 * Drop-down for choosing a hub other than the current one. Init stores the hub to exclude, fills
 * the list with the IATA codes of the other loaded hubs and attaches HubSelected to list changes.
 * HubSelected updates the label and records the chosen item in SelectedData. It then rebuilds the
 * list without that item and raises OnHubSelected.
 */
using APIJSON.BFA_LINE;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using APIJSON.BFA_HUBS;

public class NewHubSelector : MonoBehaviour
{
    [SerializeField] public UIPopupListCustom list;

    private List<Helper.FooterFilterItemData> datas;
    private Hub[] hubs;

    [SerializeField] public UILabel label;

    public Helper.FooterFilterItemData SelectedData { get; private set; }

    public UnityEvent OnHubSelected;

    int _currentHub = -1;

    public void Init(int currentHub)
    {
        _currentHub = currentHub;
        list.gameObject.SetActive(true);
        LoadHubs();
        list.onChange.Clear();
        list.onChange.Add(new EventDelegate(HubSelected));
    }

    private void LoadHubs()
    {
        hubs = LoadingHandler.Hubs.hubList.Where(x => x.id != _currentHub).ToArray();
        var loadedHubs = new List<Helper.FooterFilterItemData>(hubs.Length);
        loadedHubs.AddRange(hubs.Select(t => new Helper.FooterFilterItemData(t.airport.iata, t.id)));
        SetListValues(loadedHubs);
    }

    public void SetListValues(List<Helper.FooterFilterItemData> data)
    {
        datas = data;

        // With no items, the list keeps its old entries and HubSelected does not run, so
        // SelectedData stays unchanged.
        if (data.Count <= 0)
            return;

        list.Clear();
        if (data.Count > 0)
        {
            foreach (var t in data)
            {
                list.AddItem(t.translationKey, t.id);
            }
            // The first hub is preselected, and the HubSelected call below applies it.
            list.Set(data[0].translationKey, false);
        }
        HubSelected();
    }

    public void HubSelected()
    {
        if (list.isLocalized)
        {
            // A localized list shows the term's translation, and falls back to the raw value when
            // the translation is empty.
            label.text = I2.Loc.LocalizationManager.GetTermTranslation(list.value);
            if (string.IsNullOrEmpty(label.text))
            {
                label.text = list.value;
            }
        }
        else
        {
            label.text = list.value;
        }

        // The value is read before Clear so that Set can restore it on the rebuilt list.
        string value = list.value;
        var selectedID = GetCurrentDataId();
        SelectedData = datas.FirstOrDefault(x => x.id == selectedID);
        list.Clear();

        // The selected hub is left out so it is not offered again.
        foreach (var d in datas)
        {
            if (d.id != selectedID)
            {
                list.AddItem(d.translationKey, d.id);
            }
        }
        list.Set(value);

        OnHubSelected.Invoke();
    }

    public int GetCurrentDataId()
    {
        if (list.data != null && !datas.IsNullEmpty())
        {
            // list.data holds the id passed to AddItem; when it is unset, the first item's id is
            // used instead.
            return (int)list.data;
        }
        return datas[0].id;
    }
}
