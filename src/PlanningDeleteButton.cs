/*
 * Footer button whose press only raises the static OnPlanningDeleteAction event.
 */
using UnityEngine;

public class PlanningDeleteButton : FooterSimpleButton
{
    public delegate void OnPlanningDelete();
    public static event OnPlanningDelete OnPlanningDeleteAction;

    protected override void ButtonPressed()
    {
		OnPlanningDeleteAction?.Invoke();
	}
}
