/// <summary>
/// Gives the home popup factory the type ChooseGameModePopup and adds nothing of its own.
/// </summary>
public class ChooseGameModePopupFactory : HomePopupFactory<ChooseGameModePopup>
{

}
