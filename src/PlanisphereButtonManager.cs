// The world map's continent buttons, written from their callers: shown with the action to run on click (the older hub and
// line purchases choose a continent there: the action gets the continent's slug, each button's name), hidden when the
// choice is over.
using UnityEngine;

public class PlanisphereButtonManager : MonoBehaviour
{
	public UIButton[] buttons;

	private static PlanisphereButtonManager Instance => FindObjectOfType<PlanisphereButtonManager>();

	public static void OpenButton(EventDelegate onClick = null)
	{
		PlanisphereButtonManager manager = Instance;
		if (manager == null)
		{
			return;
		}
		foreach (UIButton button in manager.buttons)
		{
			button.gameObject.SetActive(true);
			button.onClick.Clear();
			if (onClick != null)
			{
				EventDelegate choice = new EventDelegate(onClick.target, onClick.methodName);
				if (choice.parameters != null && choice.parameters.Length > 0)
				{
					choice.parameters[0].value = button.name;
				}
				button.onClick.Add(choice);
			}
		}
	}

	public static void CloseButton()
	{
		PlanisphereButtonManager manager = Instance;
		if (manager == null)
		{
			return;
		}
		foreach (UIButton button in manager.buttons)
		{
			button.onClick.Clear();
			button.gameObject.SetActive(false);
		}
	}
}
