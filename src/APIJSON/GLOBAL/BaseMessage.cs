/*
 * Common envelope for responses: BaseMessage holds status, error fields, three server time stamps,
 * paging, resources and objectives, and every response type that derives from it inherits them.
 * Its time stamps are APIJSON.GLOBAL.DateTime wrappers whose date string is turned into
 * System.DateTime by AMTools.GetDateTime only when a getter is called.
 */
using System;
using UnityEngine;

namespace APIJSON.GLOBAL
{
    [Serializable]
    public class BaseMessage
    { 
        public int status;
        public int errorCode;
        public string message;
        public string fullErrorMessage;
        public DateTime scriptDateTime;
        public DateTime inGameDateTime;
        public DateTime irlDateTime;
        public Pagination paging;
        public Resources resources;
        public Objective[] objective;

        public BaseMessage() { }

        // A failed answer (timeout, HTTP error) given to the failure events: status 0, the HTTP code as errorCode
        public BaseMessage(int errorCode, string message) { this.errorCode = errorCode; this.message = fullErrorMessage = message; }
        
        /// <summary>
        /// Each getter reads the wrapper's date field, so a null wrapper throws
        /// NullReferenceException before AMTools is reached.
        /// </summary>
        public System.DateTime GetScriptDateTime() => AMTools.GetDateTime(scriptDateTime.date);
        public System.DateTime GetInGameDateTime() => AMTools.GetDateTime(inGameDateTime.date);
        public System.DateTime GetIrlDateTime() => AMTools.GetDateTime(irlDateTime.date);
        
    }
    
    /// <summary>
    /// Shares its name with System.DateTime, so files that alias DateTime to this type must write
    /// System.DateTime for the real one, as the getters above do.
    /// </summary>
    [Serializable]
    public class DateTime
    {
        public string date;
        public int timezone_type;
        public string timezone;
    }

    [Serializable]
    public class PicturePath
    {
        public string aircraft;
        public string defaultPath;
        public string hover;
        public string ended;

        /// <summary>
        /// Code outside the class cannot create a PicturePath with new.
        /// </summary>
        private PicturePath()
        {
        }
    }

    [Serializable]
    public class Pagination
    {
        public int last;
        public int current;
        public int numItemsPerPage;
        public int first;
        public int pageCount;
        public int totalCount;
        public int pageRange;
        public int startPage;
        public int endPage;
        public int previous;
        public int[] pagesInRange;
        public int firstPageInRange;
        public int lastPageInRange;
        public int currentItemCount;
        public int firstItemNumber;
        public int lastItemNumber;
    }
}
