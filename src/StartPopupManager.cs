/*
 * Keeps the first StartPopupManager as a static instance and destroys the game objects of later
 * duplicates. The static InformationPopup reads its factory from that instance.
 */
using UnityEngine;

public class StartPopupManager : MonoBehaviour
{
    private static StartPopupManager instance;

    [SerializeField] private HomeInformationPopupFactory _informationFactory;

    private void Awake()
    {
        if (instance != null && instance != this)
        {
            Destroy(this.gameObject);
            return;
        }
        instance = this;
    }

    public static MicroPopup InformationPopup()
    {
        // While no manager has run Awake, instance is null and this call throws
        // NullReferenceException.
        return instance._informationFactory.PopupInstance();
    }
}
