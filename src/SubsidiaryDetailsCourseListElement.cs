/*
 * Fills a course row with the course label and its worker count, formatted with digit-group
 * separators.
 */
using APIJSON.HUBS;
using UnityEngine;

public class SubsidiaryDetailsCourseListElement : MonoBehaviour
{
	[SerializeField]
	private UILabel _label;

	[SerializeField]
	private UILabel _workerLabel;

	public void Init(CourseData course)
	{
		_label.text = course.label;
		_workerLabel.text = AMTools.FormatNumberWithSeparator(course.workers);
	}
}
