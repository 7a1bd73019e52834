/*
 * Shows a level's title and hands each of its courses to a preassigned course row.
 */
using APIJSON.HUBS;
using UnityEngine;

public class SubsidiaryDetailsLevelListElement : MonoBehaviour
{
	[SerializeField]
	private UILabel _title;

	[SerializeField]
	private SubsidiaryDetailsCourseListElement[] _courses;

	public void Init(Level level)
	{
		_title.text = level.label;
		// Rows are matched by index, so _courses needs at least one row per course; extra rows
		// stay untouched.
		for (int i = 0; i < level.courses.Length; i++)
		{
			_courses[i].Init(level.courses[i]);
		}
	}
}
