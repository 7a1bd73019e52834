// A countdown between two dates (an offer, a research, a bonus), written from its callers: the label shows the time
// left, the gauge the part of the period gone; it ticks every second from the server's time given to Init.
using System;
using System.Collections;
using UnityEngine;

public class UIClock : MonoBehaviour
{
	public UILabel timeLabel;
	public UISprite gauge;

	private DateTime _now;
	private DateTime _start;
	private DateTime _end;
	private string _textKey;
	private string _timeTag;
	private Coroutine _tick;

	// now: the server's time; textKey (optional): a term whose timeTag is replaced by the time left.
	public void Init(DateTime now, DateTime start, DateTime end, string textKey = "", string timeTag = "")
	{
		_now = now;
		_start = start;
		_end = end;
		_textKey = textKey;
		_timeTag = timeTag;
		Refresh();
		if (gameObject.activeInHierarchy)
		{
			if (_tick != null)
			{
				StopCoroutine(_tick);
			}
			_tick = StartCoroutine(Tick());
		}
	}

	private IEnumerator Tick()
	{
		while (_now < _end)
		{
			yield return new WaitForSeconds(1f);
			_now = _now.AddSeconds(1);
			Refresh();
		}
	}

	private void Refresh()
	{
		string time = AMTools.FormatTime(_end - _now, false);
		if (timeLabel != null)
		{
			timeLabel.text = string.IsNullOrEmpty(_textKey) ? time
				: I2.Loc.LocalizationManager.GetTermTranslation(_textKey).Replace(_timeTag, time);
		}
		if (gauge != null)
		{
			double total = (_end - _start).TotalSeconds;
			gauge.fillAmount = total <= 0 ? 1f : Mathf.Clamp01((float)((_now - _start).TotalSeconds / total));
		}
	}
}
