/*
 * ServerList holds the available Server entries, finds one by name and writes them all to the
 * Unity log.
 */
using System;
using System.Text;
using APIJSON.GLOBAL;
using UnityEngine;

namespace APIJSON.USER
{
    [Serializable]
    public class ServerList : BaseMessage
    {
        public Server[] serveurList;
        
        /// <summary>
        /// Returns the first entry whose name equals name under case-sensitive ordinal comparison,
        /// or null when the list is null or has no match; a null element throws.
        /// </summary>
        public Server this[string name]
        {
            get
            {
                if (serveurList != null)
                {
                    for (int i = 0; i < serveurList.Length; i++)
                    {
                        if (serveurList[i].name == name)
                        { 
                            return serveurList[i];
                        }
                    }
                }
                return null;
            }
        }

        /// <summary>
        /// Builds one line per server, such as "Server name :Alpha with ID: 3" plus a newline, and
        /// logs the text in one Debug.Log call. A null list logs "No server found", and an empty
        /// array logs an empty string.
        /// </summary>
        public void Log()
        {
            StringBuilder sb = new StringBuilder();
            if (serveurList != null)
            {
                for (int i = 0; i < serveurList.Length; i++)
                {
                    sb.Append("Server name :");
                    sb.Append(serveurList[i].name);
                    sb.Append(" with ID: ");
                    sb.Append(serveurList[i].id);
                    sb.Append("\n");
                }   
            }
            else
            {
                sb.Append("No server found");
            }

            Debug.Log(sb.ToString());
        }
    }

    [Serializable]
    public class Server
    {
        public int id;
        public string name;
        public bool recommanded;
    }
}
