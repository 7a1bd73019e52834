/*
 * A confirmation popup variant that adds a texture and a title label to the base popup. It also
 * has setters the caller uses to fill these and the first button's label.
 */
using AircraftConfigurationConstants;
using static AM; // AM is the API root class
using static AM; // AM is the API root class
using DG.Tweening;
using APIJSON.SHOP.WORKSHOP;
using UnityEngine;

public class ConfirmationPopupWithTexture : ConfirmationPopup
{
    [SerializeField]
    private UITexture _uiTexture;
    
    [SerializeField]
    private UILabel _titleLabel;
    
    #region META_DATA

    public void SetTexture(Texture texture)
    {
        _uiTexture.mainTexture = texture;
    }
    
    /// <summary>
    /// The widget's width and height are set before the texture is assigned, so the texture shows
    /// at the requested size rather than the widget's previous one.
    /// </summary>
    public void SetTextureWithCustomSize(Texture texture, int width, int height)
    {
        _uiTexture.width = width;
        _uiTexture.height = height;
        _uiTexture.mainTexture = texture;
    }
    
    public void UpdatePopupButton1Label(string button1Label)
    {
        Button1Label.text = button1Label;
    }
    
    public void UpdatePopupTitleLabel(string titleLabel)
    {
        _titleLabel.text = titleLabel;
    }
    
    #endregion META_DATA
}
