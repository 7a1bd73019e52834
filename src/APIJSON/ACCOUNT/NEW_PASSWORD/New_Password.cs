/*
 * Empty response type whose whole content comes from BaseMessage.
 */
using APIJSON.GLOBAL;

namespace APIJSON.ACCOUNT.NEW_PASSWORD
{
    [System.Serializable]
    public class New_Password : BaseMessage
    {

    }
}
