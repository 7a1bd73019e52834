/*
 * Grid entry for one aircraft. Init keeps the aircraft, loads its skin picture, labels it "name /
 * manufacturer" and hides the background.
 */
using APIJSON.SKINSSHOP;
using UnityEngine;

public class SkinsShopAircraft : MonoBehaviour
{
    public UITexture texture;

    public GameObject background;

    public UIEventTrigger eventTrigger;

    public UILabel name;

    [HideInInspector]
    public Aircraft aircraft;

    public void Init(Aircraft aircraft)
    {
        this.aircraft = aircraft;
        AMTools.LoadTexture(aircraft.skinPicture.GetDefaultResolution(), texture, true);
        name.text = aircraft.name + " / " + aircraft.manufacturerName;
        background.SetActive(false);
    }
}
