/*
 * Drives one row of the copy-planning popup, which shows an aircraft's model, name, utilization
 * and benefits. The row lets the user tick the aircraft and pick a time offset from a dropdown.
 * UpdateInfos must run first, because it stores the CopyPlanningPopup context, builds the offset
 * table and wires the dropdown rows. Each tick change and offset choice is reported to the
 * context, whose aircraftElements list is read to close other dropdowns and to set the confirm
 * button.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class CopyPlanningAircraftItem : MonoBehaviour
{
    public UISprite ModelCatSprite;
    public UILabel AircraftNameLabel;
    public UISprite AircraftUseSprite;
    public UILabel AircraftUseLabel;
    public UILabel AircraftResultLabel;

    static string m_dayTranslation;
    static string m_hourTranslation;

    public UILabel SelectedModeLabel;
    /// <summary>
    /// Shared by every row and rebuilt by each Init. It maps each localized label to an offset in
    /// hours, in the order the dropdown rows show.
    /// </summary>
    static Dictionary<string, int> m_AircraftShiftTypes;

    APIJSON.AIRCRAFTS.AircraftProfile m_AircraftProfile;

    private void Init()
    {
        m_dayTranslation = I2.Loc.LocalizationManager.GetTermTranslation("Popup/PopupCopyPlanning/List/Offset/Day");
        m_hourTranslation = I2.Loc.LocalizationManager.GetTermTranslation("Popup/PopupCopyPlanning/List/Offset/Hour");

        // Values are hours, so day entries are multiples of 24, e.g. "+ 3" days maps to 72; the
        // first entry, 0, means no offset.
        m_AircraftShiftTypes = new Dictionary<string, int>
        {
            { I2.Loc.LocalizationManager.GetTermTranslation("Popup/PopupCopyPlanning/List/OffsetType"), 0},
            { "+ 1" + m_hourTranslation, 1},
            { "+ 8" + m_hourTranslation, 8},
            { "+ 16" + m_hourTranslation, 16},
            { "+ 24" + m_hourTranslation, 24},
            { "+ 2" + m_dayTranslation, 48},
            { "+ 3" + m_dayTranslation, 72},
            { "+ 4" + m_dayTranslation, 96},
            { "+ 5" + m_dayTranslation, 120},
            { "+ 6" + m_dayTranslation, 144},
        };
    }

    public void UpdateInfos(APIJSON.AIRCRAFTS.AircraftProfile aircraftProfile, CopyPlanningPopup context)
    {
        m_context = context;

        Init();

        ShiftSelectionButton.SetState(UIButtonColor.State.Disabled, false);
        ShiftSelectionButton.GetComponent<BoxCollider>().enabled = false;

        m_AircraftProfile = aircraftProfile;

        ModelCatSprite.spriteName = "cat" + m_AircraftProfile.model.category;

        string name = m_AircraftProfile.name;

        // A name longer than ten characters keeps its first ten plus "...", so a 14-character name
        // shows 13 characters.
        if (name.Length > 10)
        {
            name = name.Substring(0, 10) + "...";
        }

        AircraftNameLabel.text =  m_AircraftProfile.model.name + " / " + name;

        // Maps utilization 0–100 to alpha 0.4–1.0, e.g. 50% gives (30 + 40) / 100 = 0.7, so 0%
        // still draws at 0.4.
        AircraftUseSprite.alpha = (m_AircraftProfile.utilization / 100f * 60f + 40f) / 100f;
        AircraftUseLabel.text = Mathf.RoundToInt(m_AircraftProfile.utilization).ToString() + "%";
        AircraftResultLabel.text = AMTools.FormatNumberWithSeparator(m_AircraftProfile.benefits,true,true,false) + " :dollar:";


        // Counts rows under the panel's first child but reads them from the grid. ElementAt throws
        // if there are more rows than the ten offsets.
        int nbChild = ScrollList.panel.transform.GetChild(0).childCount;

        for (int i = 0; i < nbChild; i++)
        {
            Transform child = ScrollList.grid.transform.GetChild(i);
            child.GetComponent<UILabel>().text = m_AircraftShiftTypes.ElementAt(i).Key;
            // Copies the index so each click handler selects its own row, not the final value of
            // i.
            var indice = i;
            EventDelegate.Add(child.GetComponent<UIEventTrigger>().onClick, () => { SelectShift(indice); });
        }

        // An aircraft already chosen in the context is ticked, and the offset whose hour value
        // matches the stored one is reselected. Otherwise the zero offset is selected.
        if(m_context.SelectedAircrafts.ContainsKey(m_AircraftProfile.id))
        {
            SwitchTickMode();

            for (int i = 0; i < m_AircraftShiftTypes.Count; i++)
            {
                if (m_AircraftShiftTypes.ElementAt(i).Value == m_context.SelectedAircrafts[m_AircraftProfile.id].Value)
                {
                    SelectShift(i);
                }
            }
        }
        else
        {
            SelectShift(0);
        }
    }

    public AMScrollList ScrollList;
    public bool IsEnabled;
    public GameObject TickObject;
    public bool IsSelected;
    KeyValuePair<string, int> m_selectedModeKeyValuePair;

    public UIButton ShiftSelectionButton;

    CopyPlanningPopup m_context;

    public void OpenShiftSelection()
    {
        if (!ScrollList.panel.transform.parent.gameObject.activeSelf)
        {            
            // Opening this dropdown first closes the dropdown of every other row in the context.
            for (int i = 0; i < m_context.aircraftElements.Count; i++)
            {
                if (m_context.aircraftElements[i] != this)
                {
                    m_context.aircraftElements[i].DisableShiftSelection();
                }
            }

            ScrollList.panel.transform.parent.gameObject.SetActive(true);
        }
        else
        {
            DisableShiftSelection();
        }
    }

    public void DisableShiftSelection()
    {        
        ScrollList.panel.transform.parent.gameObject.SetActive(false);
    }

    private void SelectShift(int index)
    {
        // The index is a position in m_AircraftShiftTypes. The label is shown, the dropdown closes
        // and the context gets the pair for this aircraft id.
        SelectedModeLabel.text = m_AircraftShiftTypes.ElementAt(index).Key;

        ScrollList.panel.transform.parent.gameObject.SetActive(false);

        m_selectedModeKeyValuePair = m_AircraftShiftTypes.ElementAt(index);

        m_context.ModifySelectedAircraft(m_AircraftProfile.id, m_selectedModeKeyValuePair);
    }

    public void EnableContent()
    {
        gameObject.SetActive(true);
        IsEnabled = true;
    }    

    public void SwitchTickMode()
    {
        // Unticking disables the offset button, removes the aircraft from the context and closes
        // its dropdown. Ticking enables the button and adds the aircraft with the pair last stored
        // by SelectShift.
        if (IsSelected)
        {
            TickObject.SetActive(false);
            IsSelected = false;

            ShiftSelectionButton.SetState(UIButtonColor.State.Disabled, false);
            ShiftSelectionButton.GetComponent<BoxCollider>().enabled = false;

            m_context.RemoveAircraftIDFromSelectedList(m_AircraftProfile.id);

            DisableShiftSelection();
        }
        else
        {
            TickObject.SetActive(true);
            IsSelected = true;

            ShiftSelectionButton.SetState(UIButtonColor.State.Normal, false);
            ShiftSelectionButton.GetComponent<BoxCollider>().enabled = true;

            m_context.AddAircraftIDToSelectedList(m_AircraftProfile.id, m_selectedModeKeyValuePair);
        }

        // The confirm button is enabled exactly when at least one row in the context is ticked.
        if(m_context.aircraftElements.Count(arg => arg.IsSelected) == 0)
        {
            m_context.SwitchConfirmButtonMode(false);
        }
        else
        {
            m_context.SwitchConfirmButtonMode(true);
        }
    }
}
