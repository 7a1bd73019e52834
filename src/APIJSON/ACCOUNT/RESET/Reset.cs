/*
 * Empty response type whose whole content comes from BaseMessage.
 */
using APIJSON.GLOBAL;

namespace APIJSON.ACCOUNT.RESET
{
    [System.Serializable]
    public class Reset: BaseMessage
    {

    }
}
