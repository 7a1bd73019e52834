/*
 * Serializable message classes for announcements: NewsResult wraps one WordOfTheDay with a read
 * flag, and AlertResult wraps one Alert with a level and with creation and publication times.
 */
using APIJSON.GLOBAL;

namespace APIJSON.ALERTS
{
    // API version 1.6

    [System.Serializable]
    public class NewsResult : BaseMessage
    {
        public WordOfTheDay wordOfTheDay;
    }

    [System.Serializable]
    public class WordOfTheDay
    {
        public int id;
        public string message;
        public string image;
        public string link;
        public bool read;

        /// <summary>
        /// Writes a Unity log line every time one is constructed.
        /// </summary>
        public WordOfTheDay()
        {
            UnityEngine.Debug.Log("Created Word of the day");
        }
    }

    [System.Serializable]
    public class AlertResult : BaseMessage
    {
        public Alert alert;
    }

    [System.Serializable]
    public class Alert
    {
        public int id;
        public string title;
        public string content;
        public string image;
        public string link;
        public int level;
        public DateTime createdAt;
        public DateTime publishAt;
    }
}
