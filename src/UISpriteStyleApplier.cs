/*
 * Copies the colours of a style asset onto a sprite: its top and bottom gradient, an optional
 * border sprite and a list of widgets. Start and OnEnable apply the style once, guarded by a flag.
 * SetStyle and ApplyCurrentStyleOn reapply it at any time.
 */
using UnityEngine;
using System.Collections.Generic;

[RequireComponent(typeof(UISprite))]
public class UISpriteStyleApplier : MonoBehaviour
{
    [SerializeField]
    private UISpriteStyleData style;
    private UISprite _uiSprite;
    [Header ("Border")]
    [SerializeField]
    private UISprite _uiSpriteBorder;
    [Header ("Widgets")]
    [SerializeField, Tooltip ("Widgets in which to apply the field widgetsColor of the current style")]
    private List<UIWidget> _widgets;

    /// <summary>
    /// Set only after a style was fully applied, so a missing sprite or style lets the next enable
    /// try again.
    /// </summary>
    private bool _styleApplied = false;

    void Start()
    {
        this.ApplyDefaultStyle();
    }

    private void ApplyDefaultStyle()
    {
        if (this._styleApplied == false)
        {
            if (this._uiSprite == null)
            {
                this._uiSprite = GetComponent<UISprite>();
            }
            this.ApplyCurrentStyle();
        }
    }

    void OnEnable()
    {
        this.ApplyDefaultStyle();
    }

    private void ApplyCurrentStyle()
    {
        if (this._uiSprite == null)
        {
            this._uiSprite = GetComponent<UISprite>();
            if (this._uiSprite == null)
            {
                return;
            }
        }
        if (this.style == null)
        {
            return;
        }
        this._uiSprite.gradientTop = this.style.gradTop;
        this._uiSprite.gradientBottom = this.style.gradBottom;
        // The border and the widget list are optional, and null entries in the list are skipped.
        if (this._uiSpriteBorder != null)
        {
            this._uiSpriteBorder.color = this.style.borderColor;
        }
        if (this._widgets != null)
        {
            foreach (UIWidget widget in this._widgets)
            {
                if (widget != null)
                {
                    widget.color = this.style.widgetsColor;
                }
            }
        }
        this._styleApplied = true;
    }

    public void ApplyCurrentStyleOn(UISprite uiSprite)
    {
        // Replaces the target sprite, so later reapplications also go to this sprite.
        this._uiSprite = uiSprite;
        this.ApplyCurrentStyle();
    }

    public void SetStyle(UISpriteStyleData style)
    {
        this.style = style;
        this.ApplyCurrentStyle();
    }

    public UISpriteStyleData GetStyle()
    {
        return this.style;
    }

    private string GetNameString()
    {
        // Builds the object's path from itself up to the root, for example "Icon->Panel->Root".
        string completeName = this.name;
        Transform parent = this.transform.parent;

        while (parent != null)
        {
            completeName = completeName + "->" + parent.name;
            parent = parent.transform.parent;
        }
        return completeName;
    }
}
