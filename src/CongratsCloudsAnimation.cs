/*
 * Sets its progress bar's value, matching the iTween onupdate callback name UpdateProgressBar.
 */
using UnityEngine;

public class CongratsCloudsAnimation : MonoBehaviour
{
	private UIProgressBar 	pgBar;

	void Start ()
	{
		pgBar = GetComponent<UIProgressBar>();
	}

	private void UpdateProgressBar(float newValue)
	{
		pgBar.value = newValue;
	}
}
