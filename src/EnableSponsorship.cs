/*
 * Switches the sponsorship dollar display between an enabled and a disabled layout: Enable widens
 * the container, shifts the dollar sprite left, and shows the plus icon with its click collider,
 * while Disable reverses each of these; both record the state in SponsorshipUpdater.isEnable.
 */
using UnityEngine;

public class EnableSponsorship : MonoBehaviour
{
	public GameObject dollarContener;
	public GameObject dollarSprite;
	public GameObject dollarPlus;
	public BoxCollider clickReceiver;
	
	public void Enable()
	{
		// HD values are exactly double the standard ones (660x140 vs 330x70, x -255.6 vs -127.8),
		// and nothing is resized unless both objects are assigned.
		if (AMTools.isHD && (dollarContener != null && dollarSprite != null) )
		{
			dollarContener.GetComponent<UIWidget>().SetDimensions(660, 140);
			dollarSprite.transform.localPosition = new Vector3(-255.6f,2.42f,0);
		}
		else if ( (dollarContener != null && dollarSprite != null))
		{
			dollarContener.GetComponent<UIWidget>().SetDimensions(330, 70);
			dollarSprite.transform.localPosition = new Vector3(-127.8f,1.21f,0);
		}
		// The click collider is switched together with the plus icon, so it only changes when
		// dollarPlus is assigned.
		if (dollarPlus != null)
		{
			dollarPlus.SetActive(true);
			clickReceiver.enabled = true;
		}
		SponsorshipUpdater.isEnable = true;
	}
	
	public void Disable()
	{
		if (AMTools.isHD && (dollarContener != null && dollarSprite != null) )
		{
			dollarContener.GetComponent<UIWidget>().SetDimensions(576, 140);
			dollarSprite.transform.localPosition = new Vector3(-209.6f,2.42f,0);
		}
		else if ( (dollarContener != null && dollarSprite != null))
		{
			dollarContener.GetComponent<UIWidget>().SetDimensions(288, 70);
			dollarSprite.transform.localPosition = new Vector3(-104.8f,1.21f,0);
		}
		if (dollarPlus != null)
		{
			dollarPlus.SetActive(false);
			clickReceiver.enabled = false;
		}
		SponsorshipUpdater.isEnable = false;
	}
}
