/*
 * Stores key/value string pairs edited in the inspector and builds a new Hashtable from them on
 * each read of hash.
 */
using UnityEngine;
using System.Collections;

public class HashtableBinding : MonoBehaviour
{
    [System.Serializable]
    public class HashEntry
    {
        public string key;
        public string value;
    }

    public HashEntry[] entries;

    [SerializeField]
    public Hashtable hash
    {
        get
        {
            Hashtable newHash = new Hashtable();
            for (int i = 0; i < entries.Length; i++)
            {
                // Hashtable.Add throws on a duplicate or null key.
                newHash.Add(entries[i].key, entries[i].value);
            }
            return newHash;
        }
    }
} 
