/*
 * One selectable bonus tile of a service. Init stores the bonus, its service, its resolved
 * characteristics and the category id. It then refreshes the picture and the lock and selection
 * markers, fills the characteristic rows, and binds the button so a click opens the activation
 * popup with the same data.
 */
using Helper;
using I2.Loc;
using UnityEngine;
using static ServicesConstants;
using APIJSON.SERVICES_3_0;

public class ServicesBonusElement : MonoBehaviour
{

    #region Unity inspector fields

    [SerializeField] private UIButton _button = null;

    [SerializeField] private ServiceLevel _serviceLevel;

    [Header("Top")]

    [SerializeField] private UISprite _lockedSprite = null;

    [SerializeField] private UISprite _selectedSprite = null;

    [SerializeField] private UITexture _serviceTexture = null;

    [Header("Bottom")]

    [SerializeField] private ServicesCaractBonusElement[] _bonusElements = null;

    [SerializeField] private UITable _bonusTable = null;

    [Header("Activation Popup")]

    [SerializeField] private ActivationServicesPopup _activationPopup = null;

    #endregion

    #region Private fields

    private Bonus _bonus;

    private Service _service;

    private CaracFull[] _bonusCaracs;

    private int _categoryId;

    #endregion


    #region Public methods


    public void Init(Bonus bonus, Service service, CaracFull[] bonusCaracs, int categoryId)
    {
        _bonus = bonus;
        _service = service;
        _bonusCaracs = bonusCaracs;
        _categoryId = categoryId;
        UpdateDisplay();
        UpdateBonusElements();
        UpdateButton();
    }

    #endregion

    #region Private methods

    private void UpdateButton()
    {
        // Clearing first keeps repeated Init calls from stacking click handlers.
        _button.onClick.Clear();
        EventDelegate.Add(_button.onClick, ShowDetailPopup);
    }

    private void ShowDetailPopup()
    {
        _activationPopup.Display(_bonus, _service, _serviceLevel, _bonusCaracs, _categoryId);
    }

    private void UpdateDisplay()
    {
        WebTextureHelper.Instantiate(_bonus.picture, _serviceTexture).Load();
        _lockedSprite.gameObject.SetActive(!_bonus.unlocked);
        // The tile is marked selected when this bonus's id matches the service's isBonusId.
        _selectedSprite.gameObject.SetActive(_bonus.id == _service.isBonusId);
    }


    private void UpdateBonusElements()
    {

        if (_bonusElements == null)
            return;

        // Slot i shows characteristic i and extra slots are hidden: with three slots and two
        // characteristics, slots 0 and 1 show and slot 2 hides, and a null characteristic array
        // hides every slot.
        for (var i = 0; i < _bonusElements.Length; i++)
        {
            var bonusElement = _bonusElements[i];

            if (_bonusCaracs != null && i < _bonusCaracs.Length)
            {
                bonusElement.gameObject.SetActive(true);
                var bonusCarac = _bonusCaracs[i];
                bonusElement.Init(bonusCarac.name, bonusCarac.label, bonusCarac.value);
            }
            else
            {
                bonusElement.gameObject.SetActive(false);
            }
        }

        // Repositioned after the toggles so hidden rows take no space.
        if (_bonusTable != null)
            _bonusTable.Reposition();
    }

    #endregion

}
