// Stand-in for Graph Maker (WMG): a graph series holding its name, point values and area shading, with one point object
// (an NGUI sprite) per value; it draws nothing.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class WMG_Series : MonoBehaviour
{
    public string seriesName;
    public float areaShadingAxisValue;
    public List<Vector2> pointValues = new List<Vector2>();
    readonly List<WMG_Node> points = new List<WMG_Node>();

    /// <summary>The point objects, one per entry of pointValues, each holding a sprite.</summary>
    public List<GameObject> getPoints()
    {
        WMG_Node.Sync(points, pointValues.Count, transform, "Point");
        foreach (var p in points)
            if (p.objectToLabel.GetComponent<UISprite>() == null) p.objectToLabel.AddComponent<UISprite>();
        return points.Select(p => p.objectToLabel).ToList();
    }
}
