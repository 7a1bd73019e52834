// Stand-in for NGUI (Tasharen): UIDrawCall holds the material a widget is drawn with and draws nothing.
using UnityEngine;

public class UIDrawCall
{
    public Material dynamicMaterial;
}
