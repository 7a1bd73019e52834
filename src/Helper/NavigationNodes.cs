/*
 * Page indicator that shows the marker of each node whose id matches the current page and hides
 * all other markers.
 */
namespace Helper
{
    using UnityEngine;

    [System.Serializable]
    public class NavigationNodes
    {
        [System.Serializable]
        protected class Node
        {
            public int id;
            public GameObject selected;
        }
        [SerializeField]
        protected Node[] nodes;
        
        public void SetPage(int index)
        {
            // An index that matches no id hides every marker, and nodes with duplicate ids all
            // light up.
            foreach(Node node in nodes)
            {
                if (node.id == index)
                {
                    node.selected.SetActive(true);
                }
                else
                {
                    node.selected.SetActive(false);
                }
            }
        }
    }
}
