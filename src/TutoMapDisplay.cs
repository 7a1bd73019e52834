/*
 * Shows a localized dialog through SophiaHelp as a tutorial step, then moves the manager to the
 * next slide when the dialog's callback fires; subclasses change background behaviour through the
 * two virtual hooks.
 */
using I2.Loc;
using UnityEngine;

public class TutoMapDisplay : ATutoElement
{
    #region Variables
    [SerializeField] protected string _localizationKey;
    [SerializeField] protected SophiaHelp.DialogType dialogType;
    #endregion

    #region Virtual methods
    protected virtual bool NextPopupShouldDisplayBackground()
    {
        return true;
    }

    protected virtual bool DisplayTransparentBackground()
    {
        return false;
    }
    #endregion

    #region Base Override
    public override void Advance()
    {
        Advance(true);
    }

    public void Advance(bool withLoadingEnd)
    {
        // The second argument is always the negation of the first.
        _myManager.DisplayBackground(NextPopupShouldDisplayBackground(), !NextPopupShouldDisplayBackground());
        _myManager.GoToNextSlide(true, withLoadingEnd);
    }

    public override void Init()
    {
        base.Init();
        _myManager.DisplayBackground(false, DisplayTransparentBackground());
    }

    public override void SetSophia()
    {
        // The callback binds the parameterless Advance, so loading end is requested.
        SophiaHelp.Instance.Display(dialogType, LocalizationManager.GetTermTranslation(_localizationKey), new EventDelegate(Advance), 80.0f);
    }
    #endregion
}
