using APIJSON.IATA;
using UnityEngine;

// A caract of a staff domain (name, picto, value out of its max) with a gauge that follows the value being distributed.
public class StaffIATACaracElement : MonoBehaviour
{
    [SerializeField] private UILabel _nameLabel;
    [SerializeField] private UISprite _icon;
    [SerializeField] private UILabel _valueLabel;
    [SerializeField] private UIProgressBar _gauge;

    private IATACarac _carac;

    public void Init(IATACarac carac)
    {
        _carac = carac;
        _nameLabel.text = carac.label;
        _icon.spriteName = ServicesConstants.Caract.GetPictoFromCaract(carac.name);
        UpdateGauge(carac.value);
    }

    public void UpdateGauge(float value)
    {
        int max = _carac != null ? _carac.max : 0;
        _valueLabel.text = (value > 0f ? "+" : "") + (int)value + (max != 0 ? " / " + max : "");
        _gauge.value = max != 0 ? Mathf.Clamp01(value / max) : 0f;
    }
}
