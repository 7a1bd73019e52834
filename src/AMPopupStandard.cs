using Header;
using UnityEngine;
using UnityEngine.Serialization;

public abstract class AMPopupStandard : AMPopup
{
    [FormerlySerializedAs("HeaderInfo")]
    [FormerlySerializedAs("MenuHeaderInfo")]
    public HeaderMenuInfo HeaderMenuInfo;

	public override void SetParameters()
	{
		base.SetParameters();
        SetHeader();
        SetFooter();
    }

	private void SetHeader()
    {
        HeaderMenuInfo.Header = MenuHeaderHandler.Instance;
        HeaderMenuInfo.ApplyHeader();
        PopupBackgroundHandler.instance.FadeIn(HeaderMenuInfo.IllustrationURL);
    }

    public override void StartAfterReset()
    {
        base.StartAfterReset();
        SetHeader();
        SetFooter();
    }

    public UILabel PopupTitle;

    // The footer style (of Footer) this popup shows, none when empty; subclasses set it in SetFooter.
    protected string footerStyle;

    protected virtual void SetFooter()
    {
        if (string.IsNullOrEmpty(footerStyle))
        {
            Footer.CloseFooterStatic(true);
            savedFooter.Clear();
            return;
        }
        Footer.LoadFooter(footerStyle);
        Footer.DisplayFooterStatic();
        UpdateSavedFooters(Footer.CurrentFooterButtons);
    }

    // The footer's filter buttons go back to their defaults (subclasses apply their filter again).
    public virtual void ResetFilters()
    {
        Footer.ResetFooterButtons();
    }

    // Unsubscribes what the popup listened to when it closes; here it forgets its footer buttons.
    protected virtual void Clean()
    {
        savedFooter.Clear();
    }

    public override void Close()
    {
        Clean();
        base.Close();
    }
}
