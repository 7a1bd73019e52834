// What opens popups by name (AMPopupManagerLink), written from its implementer.
public interface I_AMPopupManager
{
}
