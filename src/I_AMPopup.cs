// What the popup stack handles (AMPopup), written from its implementer.
public interface I_AMPopup
{
}
