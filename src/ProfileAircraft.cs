/*
 * List row for one aircraft: loads its picture from the web and sets the model, category and
 * amount labels from the given strings.
 */
using Helper;
using UnityEngine;

public class ProfileAircraft : ListElement
{
    [SerializeField] private UITexture _texture;
    [SerializeField] private UILabel _model;
    [SerializeField] private UILabel _category;
    [SerializeField] private UILabel _amount;

    public void Init(string textureName, string model, string category, string amount)
    {
        WebTextureHelper.Instantiate(textureName, _texture).Load();
        _model.text = model;
        _category.text = category;
        _amount.text = amount;
    }
}
