using System.Collections.Generic;
using UnityEngine;

// The list (an asset) of the agenda objectives that have no guided tour: the ObjectiveManager offers no tour for them.
[CreateAssetMenu(menuName = "No guided tour ids")]
public class NoGuidedTourId : ScriptableObject
{
	public List<string> NoGuidedTourIds = new List<string>();
}
