/*
 * Fills one purchasable line's grid cell from an OpenHubLineLine record, after base Init. It shows
 * the route code and city, airport name, category number and texture, distance in km, tax, final
 * price in dollars, and a flag image loaded from countryFlag. The category, distance and tax
 * strings are kept in protected fields, and the airport name becomes the title.
 */
using APIJSON.LINE;
using Helper;
using UnityEngine;

public class LinePurchaseElement : PurchaseGridElement<OpenHubLineLine>
{
    [Header("Base")]
    [SerializeField] private UITexture _flagTexture;
    [SerializeField] private UILabel _lineName;
    [SerializeField] private UILabel _airportName;
    [SerializeField] private UILabel _categoryNumber;
    [SerializeField] private UILabel _distanceLabel;
    [SerializeField] private UILabel _taxLabel;
    [SerializeField] private UILabel _priceLabel;
    
    /// <summary>
    /// Formatted strings set by Init; they stay null until Init runs.
    /// </summary>
    protected string lineCategory, distance, tax;
    
    public override void Init(OpenHubLineLine line, string countryFlag)
    {
        base.Init(line, countryFlag);
        _lineName.text = line.iata + " - " + line.city;
        _airportName.text = line.name;
        title = line.name;

        lineCategory = line.category.ToString();
        _categoryNumber.text = lineCategory;
        // Needs a HubAndLineCategoryTextureAdapter on the same GameObject; otherwise GetComponent
        // returns null and this line throws.
        GetComponent<HubAndLineCategoryTextureAdapter>().SetCategoryTexture(line.category);

        distance = AMTools.FormatNumberWithSeparator(line.distance, false, false, false) + " Km";
        _distanceLabel.text = distance;

        tax = AMTools.AddCurrencyAndFormat(line.tax, ":dollars:");
        _taxLabel.text = tax;

        // Unlike tax and distance, the formatted price is only written to its label and not kept
        // in a field.
        _priceLabel.text = AMTools.AddCurrencyAndFormat(line.price.final, ":dollars:");

        var tex = WebTextureHelper.Instantiate(countryFlag, _flagTexture, null);
        tex.Load(0.25f, true, this);
    }
}
