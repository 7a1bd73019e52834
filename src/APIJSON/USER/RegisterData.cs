/*
 * Account data: RegisterData carries registration fields, and AuthenticatedUser carries the login
 * result. AuthenticatedUser records itself in a static Instance and, through ChangeRootUrl, sets
 * the global root URL from gameServer.
 */
using System;
using APIJSON.GLOBAL;

namespace APIJSON.USER
{
    [Serializable]
    public class RegisterData
    {
        public string email;
        public string password;
        public string locale;
        public int gameServerId;
        public string additionnalData;

        public RegisterData(string email, string password, string locale, int gameServerId, string additionnalData = null)
        {
            this.email = email;
            this.password = password;
            this.locale = locale;
            this.gameServerId = gameServerId;
            // A null argument leaves the field at its default of null.
            if (additionnalData != null)
            {
                this.additionnalData = additionnalData;
            }
        }
    }

    [Serializable] 
    public class AuthenticatedUser : BaseMessage
    {
        public string access_token;
        public int expires_in;
        public string token_type;
        public string scope;
        public string refresh_token;
        public int airlineId;
        /// <summary>
        /// The initializer gives 1 for any instance built with new.
        /// </summary>
        public int multiplier = 1;
        public Premium premium;
        public string locale;
        public string gameServer;
        public string version;
        public string sessionId;
        public bool isLockout;
        public Rules rules;

        public static AuthenticatedUser Instance;

        /// <summary>
        /// Every construction overwrites Instance, so it refers to the newest AuthenticatedUser.
        /// </summary>
        public AuthenticatedUser()
        {
            Instance = this;
        }

        /// <summary>
        /// gameServer must be set first, since a null value throws at ToCharArray. If four
        /// dot-separated groups of one to three digits appear anywhere in it, the root gets http,
        /// otherwise https. The digits are not range-checked, so any such groups count. Returns
        /// this for chaining.
        /// </summary>
        public AuthenticatedUser ChangeRootUrl()
        {
            var regex = new System.Text.RegularExpressions.Regex(@"\b\d{1,3}\.\d{1,3}\.\d{1,3}\.\d{1,3}\b");
            string gameServercopy = new string(gameServer.ToCharArray());
            if (regex.Matches(gameServercopy).Count > 0)
            {
                API_AM_Info.ROOT_URL = "http://" + gameServer;
            }
            else
            {
                API_AM_Info.ROOT_URL = "https://" + gameServer;
            }
            return this;
        }
    }

    [Serializable]
    public class Premium
    {
        public int status;
        public GLOBAL.DateTime limitDate;
    }
}
