// Base of the contextual help panels (TutoBanque, PlanningTuto, ProfileTuto ...), written from its subclasses and
// TutoButton: Display shows the panel; subclasses add their animations.
using UnityEngine;

public class Tuto : MonoBehaviour
{
	public virtual void Display()
	{
		gameObject.SetActive(true);
	}
}
