using System;
using UnityEngine;

/// <summary>
/// The night shade over the planisphere: it moves round the world with the time of day (UTC).
/// division is the fraction of the map's width by which the night is shifted.
/// </summary>
public class NightShiftHandler : MonoBehaviour
{
    public static NightShiftHandler instance;

    public UITexture NightTexture;

    public float division;

    private void Awake()
    {
        instance = this;
        Refresh();
    }

    private void Update()
    {
        Refresh();
    }

    private void Refresh()
    {
        division = (float)(DateTime.UtcNow.TimeOfDay.TotalSeconds / 86400.0);
        if (NightTexture != null)
            NightTexture.uvRect = new Rect(division, 0f, 1f, 1f);
    }

    private void OnDestroy()
    {
        if (instance == this)
            instance = null;
    }
}
