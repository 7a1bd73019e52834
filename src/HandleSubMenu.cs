/*
 * Opens and closes groups of tweened NGUI buttons, one SubMenu per category. Each SubMenu's opened
 * flag holds the state. PopoutButtons first closes every other open category, then toggles the
 * requested one. Opening activates each button, plays its tween forward, enables its collider and
 * fades in any "Description" child. Closing plays these in reverse, plays a sound, and deactivates
 * the button through DisableObject once its tween finishes. PopoutAllButtons flips every group at
 * once, with no sound.
 */
using UnityEngine;
using System.Collections.Generic;

public class HandleSubMenu : MonoBehaviour {

  public List<SubMenu> subMenus;
  public string CloseSoundEventName;

  public void PopoutButtons(SubMenu.SubMenuCategory category)
  {
    // Runs before the toggle, so at most the requested category is left open when this method
    // returns.
    CloseAllOpened(category);
    SubMenu subMenuBuffer = subMenus.Find(x =>
    {
      return x.subMenuCategory == category;
    });

    if (subMenuBuffer != null)
    {

      if (!subMenuBuffer.opened)
      {
        subMenuBuffer.opened = true;
        AudioManager.Instance.PlayOneShot(subMenuBuffer.soundEventName);
        foreach (UITweener weenerBuffer in subMenuBuffer.tweeners)
        {
          if (!weenerBuffer.gameObject.activeSelf)
          {
            weenerBuffer.gameObject.SetActive(true);
          }
          Debug.Log("OPEN");
          // Clears the DisableObject callback that a previous close added, so a button reopened
          // before its reverse tween ends is not deactivated when the forward tween finishes.
          weenerBuffer.onFinished.Clear();
          weenerBuffer.PlayForward();
          weenerBuffer.GetComponent<BoxCollider>().enabled = true;

          Transform tooltipTransform = weenerBuffer.transform.Find("Description");

          if (tooltipTransform != null)
          {
            tooltipTransform.parent.GetComponent<BoxCollider>().enabled = true;
            tooltipTransform.GetComponent<TweenAlpha>().PlayForward();
          }

        }
      }
      else
      {
        subMenuBuffer.opened = false;
        AudioManager.Instance.PlayOneShot(CloseSoundEventName);
        foreach (UITweener weenerBuffer in subMenuBuffer.tweeners)
        {
          Debug.Log("CLOSE");
          // NGUI finds DisableObject by name through reflection, so renaming that method breaks
          // this lookup. Its first parameter is filled with this button's object.
          var myEventDelegate = new EventDelegate(this, "DisableObject");
          myEventDelegate.parameters[0].value = weenerBuffer.gameObject;
          weenerBuffer.AddOnFinished(myEventDelegate);
          weenerBuffer.PlayReverse();
          weenerBuffer.GetComponent<BoxCollider>().enabled = false;

          Transform tooltipTransform = weenerBuffer.transform.Find("Description");

          if (tooltipTransform != null)
          {
            tooltipTransform.parent.GetComponent<BoxCollider>().enabled = false;
            tooltipTransform.GetComponent<TweenAlpha>().PlayReverse();
          }
        }
      }
    }
  }

  /// <summary>
  /// Runs as the onFinished callback of a reverse tween, so the button stays visible during its
  /// closing animation.
  /// </summary>
  private void DisableObject(GameObject myObject)
  {
    if (myObject.activeSelf)
      myObject.SetActive(false);
  }

  /// <summary>
  /// Toggles each group on its own state, so open groups close and closed groups open in the same
  /// call. Unlike PopoutButtons, it plays no sounds and adds no deactivation callback on close.
  /// </summary>
  public void PopoutAllButtons()
  {
    for (int i = 0; i < subMenus.Count; i++)
    {

      SubMenu subMenuBuffer = subMenus[i];
      if (!subMenuBuffer.opened)
      {
        subMenuBuffer.opened = true;
        foreach (UITweener weenerBuffer in subMenuBuffer.tweeners)
        {
          if (!weenerBuffer.gameObject.activeSelf)
          {
            weenerBuffer.gameObject.SetActive(true);
          }
          weenerBuffer.onFinished.Clear();
          weenerBuffer.PlayForward();
          weenerBuffer.GetComponent<BoxCollider>().enabled = true;

          Transform tooltipTransform = weenerBuffer.transform.Find("Description");

          if (tooltipTransform != null)
          {
            tooltipTransform.parent.GetComponent<BoxCollider>().enabled = true;
            tooltipTransform.GetComponent<TweenAlpha>().PlayForward();
          }
        }
      }
      else
      {
        subMenuBuffer.opened = false;
        foreach (UITweener weenerBuffer in subMenuBuffer.tweeners)
        {
          weenerBuffer.PlayReverse();

          weenerBuffer.GetComponent<BoxCollider>().enabled = false;

          Transform tooltipTransform = weenerBuffer.transform.Find("Description");

          if (tooltipTransform != null)
          {
            tooltipTransform.parent.GetComponent<BoxCollider>().enabled = false;
            tooltipTransform.GetComponent<TweenAlpha>().PlayReverse();
          }
        }
      }
    }
  }

  /// <summary>
  /// Returns true at the first open group; an empty list gives false.
  /// </summary>
  public bool IsAnyOpened()
  {
    for (int i = 0; i < subMenus.Count; i++)
    {
      if (subMenus[i].opened)
        return true;
    }
    return false;
  }

  public void CloseAllOpened()
  {
    for (int i = 0; i < subMenus.Count; i++)
    {
      if (subMenus[i].opened)
      {
        subMenus[i].opened = false;
        foreach (UITweener weenerBuffer in subMenus[i].tweeners)
        {
          // Closes without a sound and without the deactivation callback, so the buttons stay
          // active after their tweens reverse.
          Debug.Log("CLOSING AFTER CATEGORY OPEN");
          weenerBuffer.PlayReverse();
          weenerBuffer.GetComponent<BoxCollider>().enabled = false;

          Transform tooltipTransform = weenerBuffer.transform.Find("Description");

          if (tooltipTransform != null)
          {
            tooltipTransform.GetComponent<TweenAlpha>().PlayReverse();
          }
        }
      }
    }
  }

  public void CloseAllOpened(SubMenu.SubMenuCategory category)
  {
    for (int i = 0; i < subMenus.Count; i++)
    {
      // Skips the given category, so that group keeps its state for PopoutButtons to toggle.
      if (subMenus[i].opened && subMenus[i].subMenuCategory != category)
      {
        subMenus[i].opened = false;
        foreach (UITweener weenerBuffer in subMenus[i].tweeners)
        {
          Debug.Log("CLOSING AFTER CATEGORY OPEN");
          weenerBuffer.PlayReverse();
          weenerBuffer.GetComponent<BoxCollider>().enabled = false;

          Transform tooltipTransform = weenerBuffer.transform.Find("Description");

          if (tooltipTransform != null)
          {
            tooltipTransform.GetComponent<TweenAlpha>().PlayReverse();
          }
        }
      }
    }
  }

  /// <summary>
  /// Toggles the object's own active flag; it does not check whether a parent is active.
  /// </summary>
  public void ShowDescription(GameObject description)
  {
    if (description.activeSelf)
      description.SetActive(false);
    else
      description.SetActive(true);
  }
}
