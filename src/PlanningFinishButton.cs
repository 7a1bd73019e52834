/*
 * Footer button whose press only raises the static OnPlanningFinishPressed event.
 */
using UnityEngine;

public class PlanningFinishButton : FooterSimpleButton
{
    public delegate void OnPlanningFinish();
    public static event OnPlanningFinish OnPlanningFinishPressed;

    protected override void ButtonPressed()
    {
		OnPlanningFinishPressed?.Invoke();
	}
}
