/*
 * One category inside a SideOverlayWithCat. Toggle shows or hides the category's root object and,
 * when the category becomes active, copies its header info to the parent and applies it.
 */
using Header;
using UnityEngine;

public class SideOverlayCat : MonoBehaviour
{
    [UnityEngine.Header("SideOverlayCat")]
    public GameObject root;

    public SideOverlayWithCat Parent;
    public HeaderMenuInfo SimpleHeaderInfo;
    public bool Toggled { get; private set; }

    public virtual void Toggle(bool isActive)
    {
        root.SetActive(isActive);

        // The header is applied only when the category goes from inactive to active, so calling
        // Toggle(true) again doesn't apply it a second time.
        if (isActive && !Toggled)
        {
            UpdateHeader();
        }

        Toggled = isActive;
    }

    protected void UpdateHeader()
    {
        // The parent's header is replaced by this category's header before it is applied.
        Parent.HeaderMenuInfo = SimpleHeaderInfo;
        Parent.HeaderMenuInfo.ApplyHeader();
    }
}
