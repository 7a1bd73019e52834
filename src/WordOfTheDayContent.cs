/*
 * Wraps one content item's label, texture, widget and click trigger so callers can toggle it, set
 * its text, store a redirection link and swap the click handler.
 */
using JetBrains.Annotations;
using UnityEngine;

public class WordOfTheDayContent : MonoBehaviour
{
	[SerializeField]
	private UILabel _labelContent;

	[SerializeField]
	private UITexture _texture;

	[SerializeField]
	private UIWidget _myWidget;

	[SerializeField]
	private UIEventTrigger _myTrigger;

	private string _redirectionLink;

	public void Show(bool show)
	{
		base.gameObject.SetActive(show);
	}

	public void SetText(string textContent)
	{
		if (_labelContent != null)
		{
			_labelContent.text = textContent;
		}
	}

	[CanBeNull]
	public UITexture GetTexture()
	{
		return _texture;
	}

	public UIWidget GetWidget()
	{
		return _myWidget;
	}

	public void SetRedirectionLink(string link)
	{
		_redirectionLink = link;
	}

	public string GetRedirectionLink()
	{
		if (!AMTools.IsNullEmpty(_redirectionLink))
		{
			return _redirectionLink;
		}
		return string.Empty;
	}

	public void SetTriggerOnContent(EventDelegate eventDelegate)
	{
		// Clears before adding, so at most one handler remains, and a null delegate leaves the
		// trigger with none.
		_myTrigger.onClick.Clear();
		if (eventDelegate != null)
		{
			_myTrigger.onClick.Add(eventDelegate);
		}
	}
}
