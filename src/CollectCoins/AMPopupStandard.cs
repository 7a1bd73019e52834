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
    }
}
