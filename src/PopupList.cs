/*
 * An asset created from the editor menu that stores a serialized list of popup data, returned by
 * its getter as the same list instance.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Object = UnityEngine.Object;

[CreateAssetMenu(menuName = "Popup list")]
public class PopupList : ScriptableObject
{
    [SerializeField]
    private List<AMPopupData> _popupList;
    public List<AMPopupData> List => _popupList;
}
