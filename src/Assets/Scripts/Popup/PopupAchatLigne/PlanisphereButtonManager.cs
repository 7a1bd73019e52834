// The world map's "choose this country" button, written from its callers: shown with the action to run on click,
// hidden when the choice is over.
using UnityEngine;

public class PlanisphereButtonManager : MonoBehaviour
{
	public UIButton button;

	private static PlanisphereButtonManager Instance => FindObjectOfType<PlanisphereButtonManager>();

	public static void OpenButton(EventDelegate onClick = null)
	{
		PlanisphereButtonManager manager = Instance;
		if (manager == null)
		{
			return;
		}
		manager.button.gameObject.SetActive(true);
		manager.button.onClick.Clear();
		if (onClick != null)
		{
			manager.button.onClick.Add(onClick);
		}
	}

	public static void CloseButton()
	{
		PlanisphereButtonManager manager = Instance;
		if (manager == null)
		{
			return;
		}
		manager.button.onClick.Clear();
		manager.button.gameObject.SetActive(false);
	}
}
