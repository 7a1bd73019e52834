/*
 * Empty marker attribute derived from PropertyAttribute that carries no data of its own.
 */
using UnityEngine;

public class ExpandableAttribute : PropertyAttribute
{
}
