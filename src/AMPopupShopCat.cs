/*
 * Shop category view that switches between open and closed. Display sets the state switcher to
 * Active, marks the category active and runs the inherited display steps. CloseCategory sets it
 * back to Normal, hides the root object and removes listeners. SetAdditionalContainers caches the
 * container's children once so GetAdditionalContainer can index them.
 */
using System.Collections;
using I2.Loc;
using UnityEngine;

public class AMPopupShopCat : AMPopupCat 
{
    [Header("Purchasable Items in Category")]
    public ShopPurchasable[] shopCategoryPurchasableItems;
    [Header("Container for shop item prefabs")]
    public Transform container;
    [Header("Scroll View")]
    public UIScrollView scrollview;
    [Header("UI State Switcher")]
    public UIStateSwitcher myStateSwitcher;

    private Transform[] _additionalContainers;

	public override AMPopupCat Display(AMPopupWithCat parent, Hashtable catParams, bool withLoading = true)
    {
		if (myStateSwitcher != null)
			myStateSwitcher.SetState(UIStateSwitcher.State.Active);

        // A null parent keeps whichever parent was set earlier.
        if (parent != null)
        {
            this.parent = parent;
        }
        
        isActive = true;
        DisplayCategory();
        SetParams();
        return this;
    }

    public override void CloseCategory()
    {

        if (myStateSwitcher != null)
            myStateSwitcher.SetState(UIStateSwitcher.State.Normal);

        if(rootObject != null && rootObject.activeInHierarchy)
        {
            rootObject.SetActive(false);
        }

        isActive = false;
        RemoveListeners();
    }

    public void SetAdditionalContainers()
    {
        // Children are captured only on the first call that finds any; later calls keep that
        // snapshot, and an empty container leaves the cache null.
        if (container.childCount > 0 && _additionalContainers == null)
        {
            _additionalContainers = new Transform[container.childCount];
            for (var i = 0; i < container.childCount; i++)
            {
                _additionalContainers[i] = container.GetChild(i);
            }
        }
    }

    public Transform GetAdditionalContainer(int index)
    {
        // Requires SetAdditionalContainers to have filled the cache, and index must be below the
        // child count captured then.
        return _additionalContainers[index];
    }
}
