/*
 * In HD mode, doubles the UITable padding at Awake and repositions the table.
 */
using UnityEngine;

public class TableHD : MonoBehaviour
{
	// Use this for initialization
	void Awake ()
    {
        if (AMTools.isHD)
        {
            UITable table = GetComponent<UITable>();
            table.padding *= 2;
            table.Reposition();
        }
	}
}
