/*
 * List row for one country: it loads the flag texture and, when a name label is assigned, shows
 * the country name.
 */
using APIJSON.COUNTRY;
using Helper;
using UnityEngine;

public class LineCreationCountryElement : ListElement
{
    public UITexture flag;
    public UILabel countryName;
    public UIButton button;

    public void Init(Country country)
    {
        WebTextureHelper.Instantiate(country.flagPath, flag).Load(1f, true, this);

        if (countryName != null)
            countryName.text = country.name;
    }
}
