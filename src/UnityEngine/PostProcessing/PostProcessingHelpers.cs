/*
 * Four sealed PropertyAttribute subclasses; three keep a constructor argument in a readonly field,
 * and TrackballGroupAttribute keeps nothing.
 */
using System;

namespace UnityEngine.PostProcessing
{
    // Attribute for getter & setter functions
    public sealed class GetSetAttribute : PropertyAttribute
    {
        public readonly string name;
        /// <summary>
        /// Unlike name, dirty is mutable and is not set by the constructor, so it starts false.
        /// </summary>
        public bool dirty;

        public GetSetAttribute(string name)
        {
            this.name = name;
        }
    }

    // Attribute for minimum values
    public sealed class MinAttribute : PropertyAttribute
    {
        public readonly float min;

        public MinAttribute(float min)
        {
            this.min = min;
        }
    }

    // Attribute for trackball widgets
    public sealed class TrackballAttribute : PropertyAttribute
    {
        public readonly string method;

        public TrackballAttribute(string method)
        {
            this.method = method;
        }
    }

    /// <summary>
    /// It has no fields, so being applied to a member is the only information it carries.
    /// </summary>
    public sealed class TrackballGroupAttribute : PropertyAttribute
    {
        public TrackballGroupAttribute()
        {
        }
    }
}
