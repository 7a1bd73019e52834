/*
 * Gives static access to the scene's popup factories through a single kept instance. Awake keeps
 * the first manager it finds and destroys any later duplicate's GameObject. Each static accessor
 * forwards to the matching serialized factory and returns whatever that factory's PopupInstance
 * produces. The accessors therefore work only after Awake has run and the factory field has been
 * assigned in the inspector.
 */
using UnityEngine;

public class HomePopupManager : MonoBehaviour
{
    #region Fields

    private static HomePopupManager instance;

    [SerializeField] HomeInformationPopupFactory _informationFactory;
    [SerializeField] HomeSubscriptionPopupFactory _subscriptionFactory;
    [SerializeField] ConfirmationPopupFactory _confirmationFactory;
    [SerializeField] HomeNextFlightPopupFactory _nextFlightFactory;
    [SerializeField] HomeErrorPopupFactory _errorPopupFactory;
    [SerializeField] HelpPanelFactory _helpPanelFactory;
    [SerializeField] HomeReportPopupFactory _reportPlayerPopupFactory;
    [SerializeField] HomeBigMapPopupFactory _bigMapPopupFactory;
    [SerializeField] HomeSpecialOfferPopupFactory _specialOfferPopupFactory;
    #endregion

    #region Unity Lifecycle

    void Awake()
    {
        // A second manager destroys its own object and returns early, so the first registered
        // instance stays in place.
        if (instance != null && instance != this)
        {
            Destroy(gameObject);
            return;
        }

        instance = this;
    }

    #endregion

    #region Public methods

    public static MicroPopup InformationPopup()
    {
        return instance._informationFactory.PopupInstance();
    }

    public static SubscriptionPopup SubscriptionPopup()
    {
	    return instance._subscriptionFactory.PopupInstance();
    }

    public static ConfirmationPopup ConfirmationPopup()
    {
	    return instance._confirmationFactory.PopupInstance();
    }

    public static NextFlightPopup NextFlightPopup()
    {
	    return instance._nextFlightFactory.PopupInstance();
    }

    public static ErrorPopup ErrorPopup()
    {
	    return instance._errorPopupFactory.PopupInstance();
    }

    public static HelpPanel HelpPanel()
    {
        return instance._helpPanelFactory.PopupInstance();
    }

    public static ReportPlayer ReportPlayer()
    {
        return instance._reportPlayerPopupFactory.PopupInstance();
    }

    public static BigMapPopup BigMapPopup()
    {
        return instance._bigMapPopupFactory.PopupInstance();
    }

    public static SpecialOffer SpecialOffer()
    {
	    return instance._specialOfferPopupFactory.PopupInstance();
    }
    #endregion
}
