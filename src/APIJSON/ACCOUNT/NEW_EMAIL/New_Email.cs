/*
 * Empty response type whose whole content comes from BaseMessage.
 */
using APIJSON.GLOBAL;

namespace APIJSON.ACCOUNT.NEW_EMAIL
{
    [System.Serializable]
    public class New_Email : BaseMessage
    {

    }
}
