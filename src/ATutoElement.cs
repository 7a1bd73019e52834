using System.Collections;
using UnityEngine;

// The base of each step of the tutorial: a popup that the TutoManager opens in its order. Once the popup is set up
// it shows Sophia's dialog (SetSophia) and its footer; Advance goes on to the next step; Clean unsubscribes it when it closes.
public abstract class ATutoElement : AMPopup
{
	protected TutoManager _myManager;

	// The footer that the step shows (a footer style of Footer), none when empty.
	protected string tutoFooterStyle;

	// The older steps' place in the server's welcome steps and in the tutorial (they override both).
	public virtual int _serverStep => 0;
	public virtual int _positionStep => _myManager._currentStep;

	// Goes on to the next step.
	public virtual void Advance()
	{
		_myManager.GoToNextSlide();
	}

	// The older steps' validation: goes on unless the step does more.
	public virtual void Action()
	{
		Advance();
	}

	// A step without Sophia's dialog shows none.
	public virtual void SetSophia()
	{
		SophiaHelp.Instance.Hide();
	}

	public override void Init()
	{
		_myManager = TutoManager.Instance;
		TutoManager.CurrentTutoPanel = gameObject;
		AMPopupData opened = AMPopupManager.instance.popupOpenList.Count > 0
			? AMPopupManager.instance.popupOpenList[AMPopupManager.instance.popupOpenList.Count - 1] : null;
		if (opened != null && opened.popupObject == gameObject)
		{
			_myManager.StepOpened(opened.name);
		}
		base.Init();
		SetFooter();
		StartCoroutine(ShowSophiaWhenSetUp());
	}

	// Sophia speaks once the step has set itself up (the subclasses' Init runs after this base).
	private IEnumerator ShowSophiaWhenSetUp()
	{
		yield return null;
		SetSophia();
	}

	public override void StartAfterReset()
	{
		base.StartAfterReset();
		SetFooter();
		SetSophia();
	}

	protected virtual void SetFooter()
	{
		if (string.IsNullOrEmpty(tutoFooterStyle))
		{
			Footer.CloseFooterStatic(true);
			return;
		}
		Footer.LoadFooter(tutoFooterStyle);
		Footer.DisplayFooterStatic();
	}

	public override void Close()
	{
		base.Close();
		Clean();
	}

	protected virtual void Clean()
	{
		SophiaHelp.Instance.Hide();
	}

	// The back key: a step does not go back unless it says so.
	public override void ReturnButtonUse()
	{
	}
}
