/*
 * One selectable row in a livery list. It shows an aircraft name, a skin picture loaded from the
 * web and a model name, and it reports clicks through a callback supplied by the caller, which
 * then toggles the check mark with Select.
 */
using APIJSON.SKINSSHOP;
using Helper;
using UnityEngine;

public class ApplyLiveryItem : MonoBehaviour
{
    [SerializeField] private UILabel _aircraftName;
    [SerializeField] private UITexture _skinTexture;
    [SerializeField] private UILabel _modelName;
    [SerializeField] private UIButton _selectButton;
    [SerializeField] private GameObject _check;

    public bool IsSelected { get; private set; }
    
    public int Id { get; private set; }

    public void Init(PlayerAircraft playerAircraft, string modelName, EventDelegate.Callback action, int id)
    {
        _aircraftName.text = playerAircraft.name;
        WebTextureHelper.Instantiate(playerAircraft.skinPicture.GetDefaultResolution(), _skinTexture).Load();
        _modelName.text = modelName;
        Id = id;

        _selectButton.onClick.Add(new EventDelegate(action));
    }

    public void Select()
    {
        // This toggles rather than sets, so a second call deselects the row.
        IsSelected = !IsSelected;
        _check.SetActive(IsSelected);
    }
}
