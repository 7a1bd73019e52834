/// <summary>
/// Opening tutorial step. In speed mode Sophia shows the Tycoon text, with #SPEED# replaced by the
/// user's multiplier; otherwise she shows the Pro text. Clicking the dialog calls Advance, which
/// goes to the next slide, and the back button does nothing here.
/// </summary>
public class TutoIntroduction : ATutoElement
{
    public override void Advance()
    {
        _myManager.GoToNextSlide(true, true);
    }

    public override void SetSophia()
    {
        string key = API_AM_Info.IsSpeed ? "Popup/Tuto/Introduction/Sophia/Tycoon" : "Popup/Tuto/Introduction/Sophia/Pro";
        string description = I2.Loc.LocalizationManager.GetTermTranslation(key);
        if (API_AM_Info.IsSpeed)
        {
            description = description.Replace("#SPEED#", APIJSON.USER.AuthenticatedUser.Instance.multiplier.ToString());
        }
        SophiaHelp.Instance.Display (SophiaHelp.DialogType.BottomBig, description, new EventDelegate (Advance), 80f);

    }

    public override void ReturnButtonUse()
    {
        return;
    }
}
