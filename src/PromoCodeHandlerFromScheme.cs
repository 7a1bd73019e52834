/*
 * Checks a promo code passed to a static entry point against the account API and shows the
 * server's message. Awake stores the most recent instance in a static field, and UsePromoCode
 * works through it: it hides the validate button, scales the panel in, spawns a loading indicator
 * and subscribes to the coupon result events. Both result handlers colour the text and call
 * CodeProcessed, which removes the indicator and shows the button again.
 */
using UnityEngine;
using I2.Loc;

public class PromoCodeHandlerFromScheme : MonoBehaviour
{
    public UILabel InfoText;

    public GameObject LoadingIndicatorPrefab;
    public GameObject ValidateButton;

    private LoadingIndicator LoadingIndicator;

    private static PromoCodeHandlerFromScheme instance;

    void Awake()
    {
        instance = this;
    }

    void OnDestroy()
    {
        AM.API.Account.OnValidateCodeCoupon -= AM_API_Account_OnValidateCodeCoupon;
        AM.API.Account.OnValidateCodeCouponFailed -= AM_API_Account_OnValidateCodeCouponFailed;
    }

    public static void UsePromoCode(string code)
    {
        instance.ValidateButton.SetActive(false);
        instance.InfoText.text = string.Empty;
        instance.GetComponent<TweenScale>().PlayForward();
        instance.LoadingIndicator = AMTools.SpawnLoadingPrefab(instance.LoadingIndicatorPrefab,instance.gameObject, 1f, 11000);

        // Removing before adding keeps one subscription per handler when codes are submitted
        // repeatedly.
        AM.API.Account.OnValidateCodeCoupon -= instance.AM_API_Account_OnValidateCodeCoupon;
        AM.API.Account.OnValidateCodeCouponFailed -= instance.AM_API_Account_OnValidateCodeCouponFailed;
        AM.API.Account.OnValidateCodeCoupon += instance.AM_API_Account_OnValidateCodeCoupon;
        AM.API.Account.OnValidateCodeCouponFailed += instance.AM_API_Account_OnValidateCodeCouponFailed;
        AM.API.Account.ValidateCodeCoupon(code);  
    }

    void AM_API_Account_OnValidateCodeCouponFailed(string message)
    {
        InfoText.color = API_AM_Info._negativeFigureColor;

        CodeProcessed(message);       
    }

    void AM_API_Account_OnValidateCodeCoupon(string message)
    {
        InfoText.color = API_AM_Info._positiveFigureColor;

        CodeProcessed(message);

        // Only a successful code triggers a resource refresh.
        AM.API.Finance.RequestResources();
    }

    void CodeProcessed(string message)
    {
        if (LoadingIndicator != null)
        {
            AMTools.DestroyIndicator(LoadingIndicator.transform.parent.gameObject);
        }

        InfoText.text = message;
        ValidateButton.SetActive(true);

    }
}
