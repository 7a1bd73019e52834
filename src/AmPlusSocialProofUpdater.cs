/*
 * Shows or hides the configured scene objects to match the user's AmPlus status. It listens to
 * four static status events between enable and disable, and refreshes once on enable, so the
 * objects are correct without waiting for an event.
 */
using UnityEngine;

public class AmPlusSocialProofUpdater : MonoBehaviour
{
    private static API_AM_USER API_AM_USER { get { return AM.API.User; } } // the newer static form, joined to AM.API.User
    [Header("AmPlus Social Proof Items")]
    [SerializeField]
    private GameObject[] _socialProofObjectsToActivate = null;

    private WaitWhile _waitWhile;

    // ##### MONOBEHAVIOUR METHODS ##### //
    private void OnEnable()
    {
        LoadingHandler.OnAmPlusStatusUpdated += RefreshSocialProof;
        ResourcesUpdater.OnAmPlusStatusUpdated += RefreshSocialProof;
        ShopPurchasableAmPlus.OnAmPlusStatusUpdated += RefreshSocialProof;
        API_AM_USER.OnAmPlusStatusUpdated += RefreshSocialProof;
        RefreshSocialProof();
    }

    private void OnDisable()
    {
        // Every subscription from OnEnable is removed here, so the static events stop calling this
        // component once it is disabled or destroyed.
        LoadingHandler.OnAmPlusStatusUpdated -= RefreshSocialProof;
        ResourcesUpdater.OnAmPlusStatusUpdated -= RefreshSocialProof;
        ShopPurchasableAmPlus.OnAmPlusStatusUpdated -= RefreshSocialProof;
        API_AM_USER.OnAmPlusStatusUpdated -= RefreshSocialProof;
    }

    private void RefreshSocialProof()
    {
        foreach(GameObject goToActivate in _socialProofObjectsToActivate)
        {
            // Every object gets the same flag, so they all switch together.
            goToActivate.SetActive(API_AM_Info.IsAMPlus);
        }

    }
}
