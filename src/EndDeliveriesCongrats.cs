/*
 * Shows a given message and fills each progress bar from its current value to full over a random
 * 30 to 60 seconds; Close runs only the shared closing.
 */
using UnityEngine;

public class EndDeliveriesCongrats : CongratsAnimations
{
	public UIProgressBar[] objectsToAnimate;
	public GameObject  buttonResearch;
	public GameObject  buttonServices;

	public void Pop(string message)
	{
		PopBase();
		StartAnimations (message);
	}
	
	public void Close()
	{
		CloseBase();
	}
	
	private void StartAnimations(string message)
	{
		AnimateText(message);

		for (int i = 0; i < objectsToAnimate.Length; i++)
		{
			iTween.ValueTo(objectsToAnimate[i].gameObject, iTween.Hash("from", objectsToAnimate[i].value, "to", 1.0f, "time", UnityEngine.Random.Range(30.0f, 60), "onupdate", "UpdateProgressBar"));
		}
	}
}
