// Stand-in for NaughtyAttributes: an inspector marker; nothing to show without the editor.
using System;

namespace NaughtyAttributes
{
    [AttributeUsage(AttributeTargets.Field)]
    public class ReorderableListAttribute : Attribute { }
}
