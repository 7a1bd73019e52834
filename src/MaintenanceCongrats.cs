/*
 * Shows a congratulation popup after maintenance on either one plane or several. Pop stores the
 * plane texture, the check type and an optional aircraft id, wires the detail and OK buttons, and
 * schedules DelayedPop half a second later. DelayedPop opens the base popup and runs
 * StartAnimations. StartAnimations picks a localized message from the check type and from whether
 * a single plane was given. It plays the extra tweens only for a single plane, then enables the
 * panel collider so the popup can be dismissed.
 */
using System;
using System.Collections;
using APIJSON;
using UnityEngine;

[Obsolete]
public class MaintenanceCongrats : CongratsAnimations
{
    public Texture2D planeTexture;
    public UITweener[] tweens;
    public UITexture texture;
    public UIEventTrigger detailTrigger;
    public UIEventTrigger okTrigger;

    bool isMultiple;
    string typeCheck;

    public void Pop(Texture2D planeTexture, string typeCheck = "", int id = -1)
    {
        if (planeTexture != null)
            this.planeTexture = planeTexture;
        tweenScale.ResetToBeginning();
        // A null texture marks several planes; the earlier planeTexture field is kept, but its
        // UITexture is hidden below.
        isMultiple = planeTexture == null ? true : false;
        this.typeCheck = typeCheck;

        // With the default id of -1, the detail button is neither wired nor shown here.
        if (id != -1)
        {
            EventDelegate.Add(detailTrigger.onClick, (() => GoToAircraftDetail(id)));
            detailTrigger.gameObject.SetActive(true);
        }

        EventDelegate.Add(okTrigger.onClick, (() => Close()));
        if (isMultiple)
        {
            texture.gameObject.SetActive(false);
        }

        // Invoke finds DelayedPop by its name string, so the string and the method name must stay
        // in step.
        Invoke("DelayedPop", 0.5f);

    }

    private void DelayedPop()
    {
        base.PopBase();
        StartAnimations();
    }

    public void StartAnimations()
    {
		// Pop's default empty string matches neither letter and falls through to the GlobalCheck
		// term.
		if (typeCheck.Equals ("A"))
		{
			if (isMultiple)
				AnimateText(I2.Loc.LocalizationManager.GetTermTranslation ("Prefab/IllustrationMaintenance/Panel/WomanRating/Label/CheckA/P"));
			else
				AnimateText(I2.Loc.LocalizationManager.GetTermTranslation ("Prefab/IllustrationMaintenance/Panel/WomanRating/Label/CheckA/S"));
		} 
		else if (typeCheck.Equals ("D"))
		{
			if (isMultiple)
				AnimateText(I2.Loc.LocalizationManager.GetTermTranslation ("Prefab/IllustrationMaintenance/Panel/WomanRating/Label/CheckD/P"));
			else
				AnimateText(I2.Loc.LocalizationManager.GetTermTranslation ("Prefab/IllustrationMaintenance/Panel/WomanRating/Label/CheckD/S"));
		}
        else {
            AnimateText(I2.Loc.LocalizationManager.GetTermTranslation ("Prefab/IllustrationMaintenance/Panel/WomanRating/Label/GlobalCheck"));
		}

        // With several planes the texture is hidden, so its tweens are skipped.
        if (!isMultiple)
        {
            for (int i = 0; i < tweens.Length; i++)
            {
                tweens[i].ResetToBeginning();
                tweens[i].PlayForward();
            }
        }

        ReadyToClose();
        texture.mainTexture = planeTexture;
    }

    private void ReadyToClose()
    {
        // Find returns null when there is no child named Panel.
        transform.Find("Panel").GetComponent<BoxCollider>().enabled = true;
    }

    public void Close()
    {
        AMPopupManager.CloseAllPopup();
        CloseBase();
    }

    /// <summary>
    /// Closes every popup first, then opens the aircraft details with the id stored under the key
    /// intid.
    /// </summary>
    void GoToAircraftDetail(int id)
    {
        Close();
        Hashtable ht = new Hashtable();

        ht.Add("intid", id);

        PopupOpener.HashOpenAircraftDetails(ht, true, false, true);
    }
}
