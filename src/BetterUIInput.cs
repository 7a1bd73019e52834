/*
 * Extends the NGUI input field: when _encodeField is false the label stops parsing encoding
 * markup, and when it is true no caret is created. Selection changes also fire one of two public
 * delegate lists.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// UIInput modifié pour afficher correctement le nombre de charactères entré par les joueurs
/// </summary>
public class BetterUIInput : UIInput
{
    [SerializeField]
    private bool _encodeField = true;

    public List<EventDelegate> OnSelectDelegates = new List<EventDelegate>();
    public List<EventDelegate> OnDeSelectDelegates = new List<EventDelegate>();

    protected override void SetEncodingSupport()
    {
        if (label != null && !_encodeField)
        {
            label.supportEncoding = false;
        }
    }

    protected override void CreateCaret()
    {
        if (_encodeField) return;
        base.CreateCaret();
    }

    protected override void OnSelect(bool isSelected)
    {
        base.OnSelect(isSelected);
        // Runs after the base selection handling. Selecting runs OnSelectDelegates and deselecting
        // runs OnDeSelectDelegates.
        EventDelegate.Execute(isSelected ? OnSelectDelegates : OnDeSelectDelegates);
    }
}
