/*
 * Opens the popup titled with the given name, then loads the aircraft image from texturePath into
 * aircraftTexture.
 */
using UnityEngine;
using I2.Loc;

public class AircraftReward : MicroPopup
{
    public UITexture aircraftTexture;

    public void Display(string name, string texturePath)
    {
        Open(name);

        Helper.WebTextureHelper.Instantiate(texturePath, aircraftTexture).Load();
    }
}
