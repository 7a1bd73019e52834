/*
 * Links a row of ButtonSelectors to positions in a scroll view. Clicking a button tweens the view
 * to that button's separator, and scrolling selects the button of the last separator passed. Both
 * lists share indices, so separator i belongs to button i. Separator positions must be set before
 * the first click or scroll.
 */
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

public class ScrollingButtonSelectors : MonoBehaviour
{
	[SerializeField] private Helper.GridWithScrollView _grid;
	[SerializeField] private UIProgressBar _scrollBar;

	private List<ButtonSelector> _buttonSelectors;

	private Vector3[] _separatorPositions;

	public void InitializeSelectors(List<ButtonSelector> selectors)
	{
		_buttonSelectors = selectors;
		for (int i = 0; i < _buttonSelectors.Count; i++)
		{
			var buttonSelector = _buttonSelectors[i];
			var index = i;
			EventDelegate.Add(buttonSelector.Button.onClick, () => GoToPosition(buttonSelector, index));
		}

		if (_buttonSelectors.Count > 0)
		{
			_buttonSelectors[0].ChangeButtonState(true);
		}
		
		_scrollBar.onChange.Add(new EventDelegate (OnScrollChanged));
	}

	public void InitializeSeparatorPositions(Vector3[] positions)
	{
		_separatorPositions = positions;
	}

	private void GoToPosition(ButtonSelector buttonSelector, int separatorIndex)
	{
		foreach (var bs in _buttonSelectors)
		{
			bs.ChangeButtonState(bs == buttonSelector);
		}
			
		// The scroll view is disabled during the 1-second tween and re-enabled on completion. The
		// panel's clip offset is then set to the negated x position so clipping matches the moved
		// view.
		_grid.G_ScrollView.enabled = false;
		_grid.G_ScrollView.transform
			.DOLocalMoveX(-(_separatorPositions[separatorIndex].x + (separatorIndex == 0 ? 0 : _grid.G_Grid.cellWidth)),
				duration:1f).SetEase(Ease.OutCubic).OnComplete((() =>
			{
				_grid.G_ScrollView.enabled = true;
				_grid.G_ScrollView.GetComponent<UIPanel>().clipOffset = new Vector2(-_grid.G_ScrollView.transform.localPosition.x, 0);
			}));
	}

	private void OnScrollChanged()
	{
		int targetSeparatorIndex = 0;
		for (int i = 0; i < _separatorPositions.Length; i++)
		{
			if (Mathf.Abs(_grid.G_ScrollView.transform.localPosition.x) >= _separatorPositions[i].x)
			{
				targetSeparatorIndex = i;
			}
		}
		
		foreach (var bs in _buttonSelectors)
		{
			bs.ChangeButtonState(bs == _buttonSelectors[targetSeparatorIndex]);
		}
	}
}
