// A popup made from a prefab by a factory (HomePopupFactory), which may be told what to do when it closes.
public interface I_InstantiablePopup
{
	void AddCloseAction(EventDelegate.Callback callback);
}
