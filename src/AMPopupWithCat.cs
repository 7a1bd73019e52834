using System.Collections;
using System.Linq;
using UnityEngine;
using Header;

public class AMPopupWithCat : AMPopup {

    protected AMPopupCat _currentCategory;
    public AMPopupCat CurrentCategory
    {
        get
        {
            return _currentCategory;
        }
    }

    void ApplyCurrentCatHeader()
    {
        Header.HeaderMenuInfo headerInfo = _currentCategory.HeaderMenuInfo;
        headerInfo.Header = MenuHeaderHandler.Instance;
        headerInfo.ApplyHeader();
        PopupBackgroundHandler.instance.FadeIn(headerInfo.IllustrationURL);
    }

    protected virtual AMPopupCat SwitchCat(Hashtable passedHash)
    {
        foreach (var popupCategory in popupCategories)
        {
            if (popupCategory.categoryName == passedHash["catName"].ToString())
            {
                _currentCategory = popupCategory;
                return popupCategory.Display(this, passedHash);
            }

        }
        return null;
    }

    /// <summary>
    /// Switch the cat with name in parameter
    /// </summary>
    /// <param name="catName"></param>
    /// <param name="withLoading"></param>
    /// <param name="hash"></param>
    /// <returns></returns>
    public virtual AMPopupCat SwitchCatExplicit(string catName, bool withLoading = true, Hashtable hash = null)
    {
        foreach (var popupCategory in popupCategories)
        {
            if (popupCategory.categoryName == catName)
            {
                _currentCategory = popupCategory;
                return popupCategory.Display(this, hash, withLoading);
            }
        }
        return null;
    }

    /// <summary>
    /// Search for a cat and return it
    /// </summary>
    /// <param name="catName"></param>
    /// <returns></returns>
    public AMPopupCat GetCat(string catName)
    {
        return popupCategories.FirstOrDefault(category =>
            string.Equals(category.categoryName, catName, System.StringComparison.InvariantCultureIgnoreCase));
    }

    public override void StartAfterReset()
    {
        base.StartAfterReset();
        if (_currentCategory != null)
        {
            ApplyCurrentCatHeader();
        }
    }

    /// <summary>
    /// Close Popup when inCat close cat
    /// </summary>
    public override void Close()
    {
        if (_currentCategory != null)
        {
            _currentCategory.CloseCategory();
        }
        Clean();
        SetExitSystem();
        base.Close();
    }

    public UILabel PopupTitle;

    // Unsubscribes what the popup listened to when it closes; here it forgets its footer buttons.
    protected virtual void Clean()
    {
        savedFooter.Clear();
    }

    // What the popup forgets on leaving: its category (it opens again on the one asked for).
    protected virtual void SetExitSystem()
    {
        _currentCategory = null;
    }

    protected override GuidedTourScreen GetCurrentGuidedTourScreen()
    {
        GuidedTourScreen tourScreen = _currentCategory == null ? null : _currentCategory.GetCurrentGuidedTourScreen();
        return tourScreen == null ? base.GetCurrentGuidedTourScreen() : tourScreen;
    }
}
