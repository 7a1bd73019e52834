/*
 * Drives the slot-machine lever. Dragging moves the handle vertically and flips the lever's Y
 * scale to follow it, and releasing tweens both back to rest, calling the cockpit's Play when
 * pulled far enough. A button can trigger the same pull and return as a timed coroutine.
 */
using UnityEngine;
using System.Collections;
using DG.Tweening;

public class LeverHandler : MonoBehaviour
{
	[SerializeField]
	private UIEventListener _eventListener;

	[SerializeField]
	private TweenPosition _handleTweenPosition;

	[SerializeField]
	private TweenScale _leverTweenScale;

	[SerializeField]
	private GameObject _lever;

	[SerializeField]
	private SlotCockpit _slotCockpit;

	/// <summary>
	/// Handle Y at rest; _maxY is the fully pulled position, so pulling moves the handle down
	/// toward more negative values.
	/// </summary>
	private float _minY = -144;
	private float _maxY = -528;

	private float _thresholdY;

	private void Awake()
	{
		_eventListener.onDrag += OnDrag;
		_eventListener.onDragEnd += OnDragEnd;
		// Taken as 75% of _maxY alone, not of the span: -528 * .75 = -396, so a release at or
		// below -396 counts as a pull.
		_thresholdY = _maxY * .75f;
	}

	private void OnDrag(GameObject go, Vector2 delta)
	{
		Vector3 position = go.transform.localPosition;
		position.y += delta.y;
		position.y = Mathf.Clamp(position.y, _maxY, _minY);
		go.transform.localPosition = position;

		// Maps handle Y to lever Y scale: -144 gives 1, -336 gives 0 and -528 gives -1, so the
		// lever flips over as it is pulled.
		_lever.transform.localScale = new Vector3(1, ((position.y - _minY) / (_maxY - _minY)) * -2 + 1, 1);
	}

	private void OnDragEnd(GameObject go)
	{
		float yPosition = go.transform.localPosition.y;
		_handleTweenPosition.from = go.transform.localPosition;
		_handleTweenPosition.to = new Vector3(0, _minY, 0);
		_handleTweenPosition.duration = .15f;

		_leverTweenScale.from = _lever.transform.localScale;
		_leverTweenScale.to = new Vector3(1, 1, 1);
		_leverTweenScale.duration = .15f;

		// Resetting before PlayForward makes each tween restart from the from values just assigned
		// instead of resuming an earlier run.
		_handleTweenPosition.ResetToBeginning();
		_leverTweenScale.ResetToBeginning();
		_handleTweenPosition.PlayForward();
		_leverTweenScale.PlayForward();

		// Tests the release point captured before the return tween moves the handle.
		if (yPosition <= _thresholdY)
			_slotCockpit.Play();
	}

	public void CallLeverAnimation()
	{
		StartCoroutine("LeverAnimationFromButton");
	}

	private IEnumerator LeverAnimationFromButton()
	{
		_handleTweenPosition.from = new Vector3(0, _minY, 0);
		_handleTweenPosition.to = new Vector3(0, _maxY, 0);
		_handleTweenPosition.duration = .25f;
		_handleTweenPosition.ResetToBeginning();

		_leverTweenScale.from = Vector3.one;
		_leverTweenScale.to = new Vector3 (1, -1, 1);
		_leverTweenScale.duration = .25f;
		_leverTweenScale.ResetToBeginning();

		_handleTweenPosition.PlayForward();
		_leverTweenScale.PlayForward();

		// Waits out the .25 s pull so Play fires once the lever is at the bottom, then returns
		// both handle and lever from where they ended.
		yield return new WaitForSeconds(.25f);

		_slotCockpit.Play();

		_handleTweenPosition.from = _handleTweenPosition.gameObject.transform.localPosition;
		_handleTweenPosition.to = new Vector3(0, _minY, 0);
		_handleTweenPosition.duration = .15f;
		_handleTweenPosition.ResetToBeginning();

		_leverTweenScale.from = _lever.transform.localScale;
		_leverTweenScale.to = Vector3.one;
		_leverTweenScale.duration = .15f;
		_leverTweenScale.ResetToBeginning();

		_handleTweenPosition.PlayForward();
		_leverTweenScale.PlayForward();
	}
}
