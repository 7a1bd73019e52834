/*
 * Fills a course card from an IATACourses record: it sets the title text, tints the title's parent
 * sprite, and fills one row per characteristic.
 */
using APIJSON.IATA;
using I2.Loc;
using System;
using UnityEngine;

public class Course : MonoBehaviour
{
	public UILabel title;
	public CourseCaracData[] courseCaracsDatas;

	//not shown on the inspector
	[HideInInspector]
	public IATACourses course;

	public void Initialize(IATACourses course, Color titleColor)
	{
		this.course = course;

		title.text = course.label;
		title.transform.parent.GetComponent<UISprite>().color = titleColor;

		// Rows come from the inspector array, so caracArray must hold at least that many entries.
		for (int i = 0; i < courseCaracsDatas.Length; i++)
		{
			courseCaracsDatas[i].name.text = course.caracArray[i].label;
			courseCaracsDatas[i].value.text = string.Empty;
			// A value of 3 gives "+++". Zero or a negative value leaves the label empty.
			for (int j = 0; j < course.caracArray[i].value; j++)
			{
				courseCaracsDatas[i].value.text += "+";
			}
		}
	}

	[Serializable]
	public class CourseCaracData
	{
		public UILabel name;
		public UILabel value;
		public UITexture texture;
	}
}
