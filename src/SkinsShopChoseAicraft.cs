/*
 * Selectable aircraft tile in the plane selector. It keeps the aircraft and an isSelected flag,
 * and mirrors that flag into the toggle and the background color. Init sets the starting state,
 * ChangeState flips it and SetState forces it, and each keeps the flag, toggle and color in step.
 */
using APIJSON.SKINSSHOP;
using UnityEngine;

public class SkinsShopChoseAicraft : MonoBehaviour
{
    public UIEventTrigger trigger;

    public UISprite background;

    public UITexture texture;

    public UILabel name;

    public UIToggle toggle;

    public Color colorNormal;

    public Color colorSelected;

    [HideInInspector]
    public bool isSelected;

    [HideInInspector]
    public PlayerAircraft playerAircraft;

    public void Init(PlayerAircraft playerAircraft, bool state)
    {
        this.playerAircraft = playerAircraft;
        name.text = playerAircraft.name;
        isSelected = state;
        toggle.Set(isSelected, true);
        if (isSelected)
        {
            background.color = colorSelected;
        }
        else
        {
            background.color = colorNormal;
        }
        AMTools.LoadTexture(playerAircraft.skinPicture.GetDefaultResolution(), texture, true);
    }

    /// <summary>
    /// Flips the selection. For example, a tile at false becomes true, the toggle is checked and
    /// the background turns colorSelected.
    /// </summary>
    public void ChangeState()
    {
        isSelected = !isSelected;
        toggle.Set(isSelected, true);
        if (isSelected)
        {
            background.color = colorSelected;
        }
        else
        {
            background.color = colorNormal;
        }
    }

    /// <summary>
    /// Forces a state regardless of the current one, for bulk select or deselect.
    /// </summary>
    public void SetState(bool selected)
    {
        isSelected = selected;
        toggle.Set(isSelected, true);
        if (selected)
        {
            background.color = colorSelected;
        }
        else
        {
            background.color = colorNormal;
        }
    }
}
