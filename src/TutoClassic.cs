using UnityEngine;

// The help on classic aircraft (sold without their licence, which costs AM coins on top of the price): a scene object
// that the aircraft purchase screens find (AircraftBuyingElement, AircraftBuyingParameters) and show from their
// "Classic" help buttons.
public class TutoClassic : MonoBehaviour
{
	public GameObject panel;

	public void Display()
	{
		panel.SetActive(true);
	}
}
