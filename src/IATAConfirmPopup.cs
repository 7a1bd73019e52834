/*
 * Base for the IATA confirmation panels, holding the shared tween, buttons, labels and bonus rows;
 * Close plays the scale tween in reverse, waits its duration, then deactivates the panel.
 */
using System.Collections;
using UnityEngine;

public class IATAConfirmPopup : MonoBehaviour
{
    [SerializeField] public TweenScale tween;
    [SerializeField] public UIEventTrigger closeTrigger;
    [SerializeField] public UIEventTrigger confirmButtonTrigger;
    [SerializeField] public UIEventTrigger backButtonTrigger;
    [SerializeField] public UILabel desc;
    [SerializeField] public UILabel errorLabel;
    public IATACourseBig.CharacData[] characsImpact;


    public IEnumerator Close(bool reload = false)
    {
        tween.PlayReverse();
        yield return new WaitForSeconds(tween.duration);
        tween.gameObject.SetActive(false);
    }

}
