/*
 * Empty response type whose whole content comes from BaseMessage.
 */
using APIJSON.GLOBAL;

namespace APIJSON.ACCOUNT.COUPON_CODE
{
    [System.Serializable]
    public class CouponCode : BaseMessage
    {

    }
}
