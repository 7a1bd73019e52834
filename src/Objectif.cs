/*
 * Fills one agenda objective row from an API achievement and attaches a click handler that calls
 * OpenDetail on the given AgendaUpdater with four prepared values: upper-case description, reward
 * text, progress text and reward type. Outside the tutorial the row shows a progress bar, and in
 * the tutorial a 0/1 or 1/1 counter.
 */
using System;
using UnityEngine;

public class Objectif : MonoBehaviour
{
	/// <summary>
	/// Hex colours in these constants match the literal NGUI colour tags written into the progress
	/// text in Init.
	/// </summary>
	private const string negativeColor = "F36930";
	private const string positiveColor = "BCF660";
	[SerializeField]
	private UILabel objectifLabel;
	[SerializeField]
	private UIProgressBar progressBar;
	[SerializeField]
	private UILabel progression;
	public UIEventTrigger eventTrigger;
	public int sortOrder;
	public void Init(APIJSON.AGENDA.Achievement achievement, bool isTuto, AgendaUpdater updater)
	{
		this.objectifLabel.text = achievement.objectiveName;
		this.sortOrder = achievement.displayOrder;
		EventDelegate eventDelegate = new EventDelegate(updater, "OpenDetail");
		eventDelegate.parameters[0].value = achievement.description.ToUpperInvariant();
		// Monthly reward amounts are divided by 86400, the number of seconds in a day, with
		// integer division, so 604800 reads as 7 days.
		if (achievement.rewardType == "amplusMonthly")
		{
			eventDelegate.parameters[1].value = (I2.Loc.ScriptLocalization.Get("Prefab/ObjectifAgenda/Reward") + AMTools.FormatNumberWithSpace(achievement.rewardAmount / 86400, false, false) + " " + I2.Loc.ScriptLocalization.Get("WeekDays/Day")).ToUpperInvariant();
		}
		else
		{
			eventDelegate.parameters[1].value = (I2.Loc.ScriptLocalization.Get("Prefab/ObjectifAgenda/Reward") + AMTools.FormatNumberWithSpace(achievement.rewardAmount, false, false)).ToUpperInvariant();
		}
		if (isTuto)
		{
			eventDelegate.parameters[2].value = string.Empty;
		}
		else
		{
			// The "[F36930]" or "[BCF660]" tag colours the current/target figures by completion,
			// and "[-]" restores the previous colour before the label text.
			eventDelegate.parameters[2].value = I2.Loc.ScriptLocalization.Get("Prefab/ObjectifAgenda/Reward2") + ((!achievement.isCompleted) ? "[F36930]" : "[BCF660]") + AMTools.FormatNumberWithSpace(achievement.currentValue, false, false) + " / " + AMTools.FormatNumberWithSpace(achievement.successValue, false, false) + "[-] " + achievement.libele.ToUpperInvariant();
		}
		eventDelegate.parameters[3].value = achievement.rewardType;
		EventDelegate.Add(this.eventTrigger.onClick, eventDelegate);
		if (!isTuto)
		{
			this.progression.gameObject.SetActive(false);
			this.progressBar.gameObject.SetActive(true);
			// progress is a percentage, so 45 becomes 0.45 on the bar.
			this.progressBar.value = ((float)achievement.progress / 100f);
		}
		else
		{
			this.progression.gameObject.SetActive(true);
			this.progression.text = achievement.libele + ":";
			if (!achievement.isCompleted)
			{
				this.progression.transform.GetChild(0).GetComponent<UILabel>().text = "0/1";
				this.progression.transform.GetChild(0).GetComponent<UILabel>().color = API_AM_Info._negativeFigureColor;
			}
			else
			{
				// A completed tutorial objective tints the whole row green as well as its counter.
				base.GetComponent<UIWidget>().color = new Color(0.764705896f, 1f, 0.764705896f);
				this.progression.transform.GetChild(0).GetComponent<UILabel>().text = "1/1";
				this.progression.transform.GetChild(0).GetComponent<UILabel>().color = new Color(0f, 0.572549045f, 0.0274509806f);
			}
		}
	}
	public void AddHandTutoDel(AgendaUpdater updater)
	{
	}
}
