// Stand-in for Graph Maker (WMG): an axis graph holding its titles, axis labels and maximum, with one label object
// (an NGUI label showing the text) per x-axis label; it draws nothing.
using System.Collections.Generic;
using UnityEngine;

public class WMG_Axis_Graph : MonoBehaviour
{
    public string graphTitleString;
    public string xAxisTitleString;
    public float yAxisMaxValue;
    public List<string> xAxisLabels = new List<string>();
    public List<string> yAxisLabels = new List<string>();
    readonly List<WMG_Node> xLabelNodes = new List<WMG_Node>();

    /// <summary>The label objects of the x axis, one per entry of xAxisLabels, showing its text.</summary>
    public List<WMG_Node> getXAxisLabels()
    {
        WMG_Node.Sync(xLabelNodes, xAxisLabels.Count, transform, "XAxisLabel");
        for (int i = 0; i < xAxisLabels.Count; i++)
        {
            var label = xLabelNodes[i].objectToLabel.GetComponent<UILabel>() ?? xLabelNodes[i].objectToLabel.AddComponent<UILabel>();
            label.text = xAxisLabels[i];
        }
        return xLabelNodes;
    }
}

/// <summary>A graph element: the object that shows it.</summary>
public class WMG_Node
{
    public GameObject objectToLabel;

    /// <summary>Grows or shrinks the list to count nodes, each a child object of the parent.</summary>
    internal static void Sync(List<WMG_Node> nodes, int count, Transform parent, string name)
    {
        while (nodes.Count > count) { Object.Destroy(nodes[nodes.Count - 1].objectToLabel); nodes.RemoveAt(nodes.Count - 1); }
        while (nodes.Count < count)
        {
            var go = new GameObject(name + nodes.Count);
            go.transform.SetParent(parent, false);
            nodes.Add(new WMG_Node { objectToLabel = go });
        }
    }
}
