// The game's shared colours, written from their callers (green/red are the "[66ff00]"/"[fe070f]" tags the screens use).
using UnityEngine;

public static class AMColors
{
    public static readonly Color PositiveNumberColor = new Color(0x66 / 255f, 1f, 0f, 1f);
    public static readonly Color NegativeNumberColor = new Color(0xfe / 255f, 0x07 / 255f, 0x0f / 255f, 1f);
    public static readonly Color GreenGaugeColor = new Color(0x66 / 255f, 1f, 0f, 1f);
    public static readonly Color BaseColor = new Color(1f, 1f, 1f, 1f);
    public static readonly Color BaseDarkColor = new Color(0x1b / 255f, 0x2a / 255f, 0x3c / 255f, 1f);
}
