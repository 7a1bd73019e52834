/*
 * Drives a slide-out side menu and the popup root beside it by playing NGUI tweens filtered by
 * tweenGroup: group 999 moves the menu and popup between closed and open, and group 998 slides the
 * whole menu in or out. menuOpened holds the open state that SwitchStateHamburgerMenu flips, while
 * isOpenedAtTheBegining holds whether the menu is revealed at all. On accepted aspect ratios the
 * popup's open offset is shortened and the menu opens itself after a delay. Static helpers reach
 * the last started instance.
 */
using DG.Tweening;
using UnityEngine;
using System.Collections;

public class HamburgerMenu : MonoBehaviour
{
	public GameObject hamburgerM;

	public GameObject rootPopup;

	public bool menuOpened;
	
	public static HamburgerMenu instance;
	
	public bool isOpenedAtTheBegining = true;
	
	void Start()
	{
		// The static helpers use this, so they need a Start to have run first.
		instance = this;
		
		if (IsBigEnoughToFitHamburgerMenuOpened())
		{
			foreach (TweenPosition tween in rootPopup.GetComponents<TweenPosition>())
			{
				// On screens that fit the open menu the popup moves two-thirds as far, e.g. to.x
				// 300 becomes 200.
				if (tween.tweenGroup == 999)
					tween.to.x = tween.to.x / 1.5f;
			}

			Debug.Log("ASPECT : " + gameObject.GetComponentInParent<Camera>().aspect);
			if (isOpenedAtTheBegining)
				StartCoroutine(WaitBeforeAutoOpen());
		}
		
		if (!isOpenedAtTheBegining)
		{
			Debug.Log("NOT OPENED AT BEGINING");
			// When starting hidden, the toggle and close-zone colliders are disabled and the menu
			// is parked left at -230, or -460 in HD.
			hamburgerM.transform.Find("HamburgerButton").GetComponent<BoxCollider>().enabled = false;
			foreach (Transform button in hamburgerM.transform.Find("Buttons"))
			{
				if (button.Find("Closed") != null)
					button.Find("Closed").GetComponent<BoxCollider>().enabled = false;
			}
			
			hamburgerM.transform.localPosition = new Vector3(AMTools.isHD ? -460 : -230, 0, 0);
		}
	}
	
	public static bool IsBigEnoughToFitHamburgerMenuOpened()
	{
		Camera cam = NGUITools.FindCameraForLayer(LayerMask.NameToLayer("Menu"));
		
		// Accepts aspects near 16:9 or 4:3 with tolerance 0.1, or near 1.661 only when
		// Screen.height is at least 640 and the aspect exceeds 1.6.
		if (AMTools.CloseEnoughForMe(cam.aspect, 16f / 9f, 0.1f) ||
		    ((AMTools.CloseEnoughForMe(cam.aspect, 1.661111f, 0.1f) &&
		      Screen.height >= 640 &&
		      cam.aspect > 1.6f
		      ) ||
		     AMTools.CloseEnoughForMe(cam.aspect, 4f / 3f, 0.1f)))
		{
			return true;
		}
		
		return false;
	}

	public void Reveal()
	{
		if (!isOpenedAtTheBegining)
		{
			// Reveal works only while hidden: it sets the start position, enables the toggle but
			// leaves the close zones off, so the menu stays closed, then plays group 998 forward
			// at once.
			hamburgerM.transform.localPosition = new Vector3(AMTools.isHD ? -560 : -280, 0, 0);
			
			hamburgerM.transform.Find("HamburgerButton").GetComponent<BoxCollider>().enabled = true;
			foreach (Transform button in hamburgerM.transform.Find("Buttons"))
			{
				if (button.Find("Closed") != null)
					button.Find("Closed").GetComponent<BoxCollider>().enabled = false;
			}
			
			foreach (UITweener tween in hamburgerM.GetComponents<UITweener>())
			{
				if (tween.tweenGroup == 998)
				{
					tween.delay = 0;
					tween.PlayForward();
				}
			}
			
			
			// Once this is set, further Reveal calls do nothing until Hide.
			isOpenedAtTheBegining = true;
		}
	}
	
	public void Hide()
	{
		hamburgerM.transform.Find("HamburgerButton").GetComponent<BoxCollider>().enabled = false;
		foreach (Transform button in hamburgerM.transform.Find("Buttons"))
		{
			if(button.Find("Closed") != null)
			button.Find("Closed").GetComponent<BoxCollider>().enabled = false;
		}
		
		// If the menu is open, group 999 reverses first and the slide-out waits 0.6 s; otherwise
		// it slides out immediately.
		bool isClosedDelayed = true;
		
		if (menuOpened)
		{
			menuOpened = false;
			isClosedDelayed = false;
			foreach (UITweener tween in hamburgerM.GetComponents<UITweener>())
			{
				if (tween.tweenGroup == 999)
				{
					tween.PlayReverse();
				}
			}
			foreach (UITweener tween in rootPopup.GetComponents<UITweener>())
			{
				if (tween.tweenGroup == 999)
				{
					tween.PlayReverse();
				}
			}
		}
		
		foreach (UITweener tween in hamburgerM.GetComponents<UITweener>())
		{
			if (tween.tweenGroup == 998)
			{
				tween.delay = isClosedDelayed ? 0f : 0.6f;
				tween.PlayReverse();
			}
		}
		
		isOpenedAtTheBegining = false;
	}
	
	public IEnumerator WaitBeforeAutoOpen()
	{
		// Waits 60% of the popup's first UITweener duration, e.g. 1 s gives 0.6 s.
		yield return new WaitForSeconds(rootPopup.GetComponent<UITweener>().duration * 0.6f);
		SwitchStateHamburgerMenu();
	}
	
	public static void CloseHamburgerMenu()
	{
		// Forcing true makes the switch take the closing branch even when already closed, so the
		// close tweens and sound always play.
		instance.menuOpened = true;
		instance.SwitchStateHamburgerMenu();
	}
	
	public static void CloseHamburgerMenuIfNecessary()
	{
		if (!IsBigEnoughToFitHamburgerMenuOpened())
		{
			instance.menuOpened = true;
			instance.SwitchStateHamburgerMenu();
		}
	}

	public void SwitchStateHamburgerMenu()
	{
		Debug.Log("SWITCH STATE HAMBURGER MENU");
		
		if (menuOpened)
		{
			foreach (UITweener tween in hamburgerM.GetComponents<UITweener>())
			{
				if (tween.tweenGroup == 999)
				{
					tween.PlayReverse();
				}
			}
			foreach (UITweener tween in rootPopup.GetComponents<UITweener>())
			{
				if (tween.tweenGroup == 999)
				{
					tween.PlayReverse();

				}
			}
			
			foreach (Transform button in hamburgerM.transform.Find("Buttons"))
			{
				// The "Closed" colliders under Buttons are enabled only while the menu is open.
				if (button.Find("Closed") != null && button.Find("Closed").GetComponent<BoxCollider>() != null)
				{
					button.Find("Closed").GetComponent<BoxCollider>().enabled = false;
				}
			}

			menuOpened = false;

			AudioManager.Instance.PlayOneShot("event:/Feedbacks/slider_close");
		}
		else
		{
			foreach (UITweener tween in hamburgerM.GetComponents<UITweener>())
			{
				if (tween.tweenGroup == 999)
				{
					tween.PlayForward();
				}
			}
			foreach (UITweener tween in rootPopup.GetComponents<UITweener>())
			{
				if (tween.tweenGroup == 999)
				{
					tween.PlayForward();
				}
			}
			
			foreach (Transform button in hamburgerM.transform.Find("Buttons"))
			{
				if (button.Find("Closed") != null && button.Find("Closed").GetComponent<BoxCollider>() != null)
				{
					button.Find("Closed").GetComponent<BoxCollider>().enabled = true;
				}
			}
			
			menuOpened = true;

			AudioManager.Instance.PlayOneShot("event:/Feedbacks/slider_open");
		}
	}

	public void CloseOpenHamburgerMenu()
	{
		// Opens a closed menu; an open one closes and then reopens half a second later.
		if (!menuOpened)
			SwitchStateHamburgerMenu();
		else
			StartCoroutine(CloseOpenHamburgerMenuCoroutine());
	}


	IEnumerator CloseOpenHamburgerMenuCoroutine()
	{
		SwitchStateHamburgerMenu();
		yield return new WaitForSeconds(0.5f);
		SwitchStateHamburgerMenu();
	}
}
