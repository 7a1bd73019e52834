// Keeps the special anchors of a screen (UISpecialLinkedAnchor) up to date, written from its callers: each registered
// anchor is updated every frame; DeviceHaveSafeArea tells whether the screen has a notch (the notched phones are the
// ones longer than 2:1).
using System.Collections.Generic;
using UnityEngine;

public class UILayoutManager : MonoBehaviour
{
	private readonly List<I_UISpecialAnchor> _anchors = new List<I_UISpecialAnchor>();

	public static bool DeviceHaveSafeArea => Mathf.Max(Screen.width, Screen.height) > 2f * Mathf.Min(Screen.width, Screen.height);

	public void RegisterUISpecialAnchor(I_UISpecialAnchor anchor)
	{
		if (!_anchors.Contains(anchor))
		{
			_anchors.Add(anchor);
		}
	}

	public void RemoveUISpecialAnchor(I_UISpecialAnchor anchor)
	{
		_anchors.Remove(anchor);
	}

	private void LateUpdate()
	{
		for (int i = _anchors.Count - 1; i >= 0; i--)
		{
			_anchors[i].OptimizedUpdate();
		}
	}
}
