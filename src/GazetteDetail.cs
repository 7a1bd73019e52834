/*
 * Fills a gazette event detail panel: labels, a publish-window line, and one choice row per
 * reaction. Init can be called again on the same panel, since it destroys the previous rows first.
 * Rows are named after their display order, so the custom comparer can sort them numerically, with
 * a "Description" row kept first. Selecting a choice only records its id. When the API's
 * reaction-choice request finishes, every row is re-highlighted against that id.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using APIJSON.GAZETTE;
using Helper;
using I2.Loc;
using UnityEngine;

public class GazetteDetail : MonoBehaviour
{
    [SerializeField] private UILabel _title;
    [SerializeField] private UILabel _subtitle;
    [SerializeField] private UILabel _description;
    [SerializeField] private UILabel _durationDate;
    [SerializeField] private GameObject _prefab;
    [SerializeField] private TableWithScrollView _table;

    private CompanyEvent _event;
    private List<GazetteChoice> _choices = new List<GazetteChoice>();

    public void Init(CompanyEvent companyEvent, bool isActive)
    {
        // Unity's Destroy takes effect at the end of the frame, so the old rows still exist until
        // then. This is why the table is repositioned again one frame later.
        foreach (GazetteChoice choice in _choices)
        {
            Destroy(choice.gameObject);
        }

        _choices = new List<GazetteChoice>();

        _event = companyEvent;
        _title.text = companyEvent.title;
        _subtitle.text = companyEvent.subtitle;
        _description.text = companyEvent.description;
        string localPref = AMTools.GetUserLanguagePreference();
        CultureInfo ci = CultureInfo.CreateSpecificCulture(localPref);
        // The localized template's placeholders are replaced with the date in the user culture's
        // short date format ("d") and the time as 24-hour "HH:mm".
        _durationDate.text = LocalizationManager.GetTermTranslation("Popup/Gazette/Date")
            .Replace("#STARTDATE", companyEvent.startPublishDate.GetDateTime().ToString("d", ci))
            .Replace("#STARTTIME", companyEvent.startPublishDate.GetDateTime().ToString("HH:mm", ci))
            .Replace("#ENDDATE", companyEvent.endPublishDate.GetDateTime().ToString("d", ci))
            .Replace("#ENDTIME", companyEvent.endPublishDate.GetDateTime().ToString("HH:mm", ci));
        for (int i = 0; i < companyEvent.reactions.Length; i++)
        {
            Reaction reaction = companyEvent.reactions[i];
            KeyValuePair<GazetteChoice, GameObject> newEntry = _table.AddGameObject<GazetteChoice>(_prefab);
            // Naming the row with its displayOrder is what SortRules relies on, since it parses
            // every name other than "Description" as an integer.
            newEntry.Value.name = reaction.displayOrder.ToString();
            newEntry.Key.Init(reaction, _event.selectedReactionId, isActive, this);
            _choices.Add(newEntry.Key);
        }

        // Each Init adds one more subscription. Unsubscribe is the only place this handler is
        // removed.
        AM.API_INSTANCE.Gazette.OnGazetteReactionChoiceRequestFinished += OnReactionChoiceRequestFinished;
        _table.SetSortingMode(UITable.Sorting.Custom);
        _table.SetCustomSorting(SortRules);
        _table.ResetPosition();
        _table.Sort();
        StartCoroutine(DelayedReposition());
    }

    private IEnumerator DelayedReposition()
    {
        // Waiting one frame lets the rows destroyed above actually leave the hierarchy before the
        // table lays out its rows again.
        yield return null;
        _table.G_Table.Reposition();
    }

    public void SelectChoice(int id)
    {
        _event.selectedReactionId = id;
    }

    void OnReactionChoiceRequestFinished()
    {
        foreach (GazetteChoice choice in _choices)
        {
            // Exactly the rows whose Id matches the recorded selection are marked selected, and
            // every other row is cleared.
            choice.Select(choice.Id == _event.selectedReactionId);
        }

        FullScreenLoader.InfiniteLoader.StaticEndLoading(0f);
        MainRouter.InGameNotifHandler.NotifySuccess(InGameNotifHandler.Type.GAZETTE);
    }

    public void Unsubscribe()
    {
        AM.API_INSTANCE.Gazette.OnGazetteReactionChoiceRequestFinished -= OnReactionChoiceRequestFinished;
    }

    int SortRules(Transform x, Transform y)
    {
        // "Description" sorts before every other row. The remaining rows compare by their numeric
        // names: for "3" against "1", 3 > 1 returns 1, so "1" comes first. Equal numbers also
        // return -1.
        if (x.name == "Description")
        {
            return -1;
        }

        if (y.name == "Description")
        {
            return 1;
        }

        if (int.Parse(x.name) > int.Parse(y.name))
        {
            return 1;
        }

        return -1;
    }
}
