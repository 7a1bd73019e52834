// One staff type in a subsidiary's worker distribution (its name, its workers and its levels), written from
// SubsidiaryDetailsWorkerDistributionPopup and the level and course elements beside it.
using APIJSON.HUBS;
using UnityEngine;

public class SubsidiaryDetailsWorkerListElement : MonoBehaviour
{
	[SerializeField]
	private UILabel _label;

	[SerializeField]
	private UILabel _workerLabel;

	[SerializeField]
	private SubsidiaryDetailsLevelListElement[] _levels;

	public void Init(Staff staff)
	{
		_label.text = staff.label;
		_workerLabel.text = AMTools.FormatNumberWithSeparator(staff.workers);
		for (int i = 0; i < staff.levels.Length && i < _levels.Length; i++)
		{
			_levels[i].Init(staff.levels[i]);
		}
	}
}
