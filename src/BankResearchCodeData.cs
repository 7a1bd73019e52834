/*
 * Asset that maps ids to research codes through a serialized list searched in order.
 */
using UnityEngine;

[CreateAssetMenu(menuName = "Scriptables/Bank/BankResearchCodeData")]
public class BankResearchCodeData : ScriptableObject
{
    [SerializeField] private Element[] _elements;

    public int GetResearchCode(int id)
    {
        foreach(var element in _elements)
        {
            if(element.Id == id)
            {
                return element.ResearchCode;
            }
        }

        // -1 means the id has no entry; with duplicate ids, the first match wins.
        return -1;
    }

    [System.Serializable]
    private class Element
    {
        public int Id;
        public int ResearchCode;
    }
}
