/*
 * A Unity asset holding a reorderable list of TutoData entries, and finding the one-based position
 * of the first entry matching a popup name.
 */
using System.Collections.Generic;
using NaughtyAttributes;
using UnityEngine;

[CreateAssetMenu(menuName = "Tuto list")]
public class TutoList : ScriptableObject
{
	public List<TutoData> List {
		get { return _tutoList; }
	}

	[SerializeField, ReorderableList] private List<TutoData> _tutoList;

	public int GetPopupStep(string popupName)
	{
		for (var i = 0; i < List.Count; i++) {
			if (List[i].PopupName.Equals(popupName)) {
				// Steps count from one, so a match on the first entry returns 1; if no entry
				// matches, the method returns -1.
				return i + 1;
			}
		}
		return -1;
	}
}
