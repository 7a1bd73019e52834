/*
 * A service row: Init sets the title and hands each bonus, with its characteristics resolved
 * through Utils.GetCaracFull, to the next bonus tile in order, while Show only changes the row's
 * alpha.
 */
using APIJSON.SERVICES_3_0;
using UnityEngine;

/// <summary>
/// Represents a service element in the service screen
/// </summary>
public class ServicesListElement : MonoBehaviour
{
    #region Unity inspector fields

    [SerializeField] private UILabel _titleLabel = null;

    [SerializeField] private ServicesBonusElement[] _servicesBonusElements = null;

    [SerializeField] private UIWidget _rootWidget = null;

    #endregion

    #region Public methods

    public void Init(Service service, Carac[] serviceCaracList, int categoryId)
    {

        _titleLabel.text = service.label;
        var i = 0;
        foreach (var bonus in service.bonusList)
        {
            var caracFullList = Utils.GetCaracFull(bonus.caracList, serviceCaracList);
            // The tile array must have at least as many slots as the service has bonuses.
            _servicesBonusElements[i++].Init(bonus, service, caracFullList, categoryId);
        }
    }

    public void Show(bool show)
    {
        // Hiding through alpha keeps the object active in the hierarchy.
        _rootWidget.alpha = show ? 1 : 0;
    }

    #endregion
}
