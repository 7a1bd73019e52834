// Stand-in for Vectrosity (Starscene): a vector line holding its name, points, colour, material, width and type, with
// the GameObject that would show it; it draws nothing.
using System.Collections.Generic;
using UnityEngine;

namespace Vectrosity
{
    public enum LineType { Continuous, Discrete }

    public class VectorLine
    {
        public GameObject vectorObject;
        readonly string name;
        readonly List<Vector3> points3;
        readonly Color color;
        readonly Material material;
        readonly float lineWidth;
        readonly LineType lineType;

        public VectorLine(string name, Vector3[] points, Color color, Material material, float width, LineType lineType)
        {
            this.name = name;
            points3 = new List<Vector3>(points ?? new Vector3[0]);
            this.color = color; this.material = material; lineWidth = width; this.lineType = lineType;
            vectorObject = new GameObject(name);
        }

        /// <summary>Would mesh the line in 3D space; nothing is drawn here.</summary>
        public void Draw3D() { }

        /// <summary>Destroys the line's GameObject and clears the reference.</summary>
        public static void Destroy(ref VectorLine line)
        {
            if (line == null) return;
            Object.Destroy(line.vectorObject);
            line = null;
        }
    }
}
