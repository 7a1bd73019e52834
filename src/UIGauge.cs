/*
 * Drives a sprite's fill, and an optional label, from a percentage or a 0–1 fraction. Calls that
 * arrive before OnEnable has found a sprite are kept in savedFill and savedStr. They are replayed
 * once when the component is enabled, and -1 marks that no fill is pending.
 */
using UnityEngine;

[ExecuteInEditMode]
public class UIGauge : MonoBehaviour
{
    public float fillAmount;

    public UISpritePlus gaugeSprite;
    public UILabel gaugeLabel;
    [HideInInspector]
    public bool showLabel;
    private float _totalWidth;
    private float _leftMax;
    private float _middleMax;
    private float savedFill = -1;
    private string savedStr = "";
    private bool _canWork;

    void OnEnable()
    {
        if (this.gaugeSprite == null)
        {
            return;
        }
        _canWork = true;
        if (savedFill != -1)
        {
            SetGaugeFill(savedFill, savedStr);
            savedFill = -1;
            savedStr = "";
        }
    }

    public void SetGaugeFill(float fill, string str = null,bool alreadyAPercentage = false)
    {
        if (!_canWork)
        {
            // The saved fill is kept on the 0–100 scale because OnEnable replays it without the
            // alreadyAPercentage flag, so a fraction of 0.4 is saved as 40.
            savedFill = alreadyAPercentage ? fill * 100 : fill;
            if (str != null) savedStr = str;
            return;
        }
        // fillAmount keeps the clamped value in the caller's scale, while the sprite always gets a
        // 0–1 fraction, so 40 becomes 0.4.
        fill = Mathf.Clamp(fill, 0, alreadyAPercentage ? 1 : 100);
        fillAmount = fill;
        
        gaugeSprite.fillAmount = fill / (alreadyAPercentage ? 1 : 100);
        if (str != null && gaugeLabel != null)
        {
            gaugeLabel.text = str;
        }
    }

    public void SetString(string str)
    {
        if (!_canWork)
        {
            // OnEnable replays this string only when a fill is also pending.
            savedStr = str;
            return;
        }
        if (str != null && gaugeLabel != null)
        {
            gaugeLabel.text = str;
        }
    }

    private static float Remap(float value, float from1, float to1, float from2, float to2)
    {
        return (value - from1) / (to1 - from1) * (to2 - from2) + from2;
    }

    public void SetColor(Color color)
    {
        this.gaugeSprite.color = color;
    }

    public Color GetColor()
    {
        return this.gaugeSprite.color;
    }
}
