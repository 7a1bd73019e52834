/*
 * Aircraft entry whose Init only stores the aircraft and hides the background.
 */
using APIJSON.SKINSSHOP;
using UnityEngine;

public class SkinShopAllAircraft : SkinsShopAircraft
{
    /// <summary>
    /// This hides the base Init, so a call through a SkinsShopAircraft reference runs the base
    /// version instead.
    /// </summary>
    public void Init(Aircraft aircraft)
    {
        this.aircraft = aircraft;
        background.SetActive(false);
    }
}
