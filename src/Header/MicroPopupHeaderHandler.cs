/*
 * Header handler that adds nothing to the behaviour of HeaderHandler.
 */
namespace Header
{
    [System.Serializable]
    public class MicroPopupHeaderHandler : HeaderHandler
    {
    }
}
