/*
 * Draws a bar chart. Init takes one value per bar and scales each against a shared Y-axis maximum.
 * Each bar sprite's height or width is sized in pixels, and its gradient comes from the highest
 * style threshold the value exceeds. The same maximum drives evenly spaced Y-axis labels; optional
 * value labels are written on the bars, and the bar colours can be copied onto the X labels.
 */
using System.Linq;
using UnityEngine;

/// <summary>
/// Classe générique permettant de gérer un graph d'un élément scalable (bar) avec ses labels correspondant et les valeurs
/// </summary>
public class GraphBarDisplay : MonoBehaviour
{
    [SerializeField] private bool _isVerticalGraph = true;
    [Header("Graph Elements")]
    [SerializeField] private int BarMaxSizePixel;
    [SerializeField] private UISprite[] _bars;

    [SerializeField] private UILabel[] _xLabels;
    [SerializeField] private UILabel[] _yLabels;
    [SerializeField] private UILabel[] _valueLabels;
    
    [Header("Styles")]
    [SerializeField] private StyleThreshold[] _styleThresholds;
    [SerializeField] [Tooltip("True to apply the same color on the xLabels as the bars")] private bool _applyColorOnXLabel;

    [Header("Other parameters")]
    [SerializeField] [Tooltip("Max value of the Y axis. Put at 0 to autoscale")] private float _maxYLimValue;
    [SerializeField] [Tooltip("Minimum value of the max value of the Y axis. Put at 0 to autoscale")] private float _minYLimValue;
    [SerializeField] [Tooltip("True to display the text value on the bars")] private bool _showBarValues;
    [SerializeField] private bool _addPercentSymbolToBarValue;

    private float[] _values;

    public void Init(float[] values)
    {
        // A null or mismatched array is ignored, leaving the previous graph as it was.
        if (values == null || values.Length != _bars.Length)
        {
            return;
        }

        _values = values;

        UpdateBars();
        UpdateYLabels();

        if (_applyColorOnXLabel)
        {
            UpdateXLabelStyles();
        }
    }

    private void UpdateBars()
    {
        float yAxisMaxValue = GetYAxisMaxValue();

        for (int i = 0; i < _values.Length; i++)
        {
            float value = _values[i];
            // With a positive maximum, 30 against 120 gives 0.25. Otherwise the raw value is used.
            // Either result is then clamped into 0–1.
            float barValuePrc = yAxisMaxValue > 0 ? value / yAxisMaxValue : value;
            barValuePrc = Mathf.Clamp01(barValuePrc);

            FillBar(_bars[i], barValuePrc, GetStyle(value));
            
            if (_showBarValues)
            {
                // When _showBarValues is on, _valueLabels needs at least as many entries as there
                // are bars.
                _valueLabels[i].text = GetValueString(value);
            }
        }
    }
    
    private void FillBar(UISprite bar, float valuePrc, UISpriteStyleData style)
    {
        // The cast truncates: BarMaxSizePixel 200 and 0.333 give 66 pixels.
        int barSizePixel = (int) (BarMaxSizePixel * valuePrc);

        //We take into account the 'vertical' fields to see if we can the width or the height
        if (_isVerticalGraph)
        {
            bar.height = barSizePixel;
        }
        else
        {
            bar.width = barSizePixel;
        }
        
        // A bar of zero pixels is made fully transparent instead of being drawn.
        bar.alpha = barSizePixel == 0 ? 0 : 1;

        bar.gradientTop = style.gradTop;
        bar.gradientBottom = style.gradBottom;
        
        //If we give 1 to the bool "isVertical", the gradient will be from up to bottom and not from left to to right
        bar.gradientDirection = _isVerticalGraph
            ? UIBasicSprite.GradientDirection.Vertical
            : UIBasicSprite.GradientDirection.Horizontal;
    }

    private float GetYAxisMaxValue()
    {
        // Starts from the largest value, then applies the limits in order. A peak of 500 with
        // _maxYLimValue 300 caps the axis at 300, so taller bars fill completely. A peak of 40
        // with _minYLimValue 100 raises the axis to 100.
        float maxValue = _values.Max();
        if (_maxYLimValue > 0 && _maxYLimValue < maxValue) maxValue = _maxYLimValue;
        if (_minYLimValue > 0 && _minYLimValue > maxValue) maxValue = _minYLimValue;
        return maxValue;
    }

    private void UpdateXLabelStyles()
    {
        if (_xLabels == null) return;
        
        for (int i = 0; i < _xLabels.Length; i++)
        {
            // Copies each bar's colour by index, so _bars needs at least as many entries as
            // _xLabels.
            _xLabels[i].color = _bars[i].color;
        }
    }

    private void UpdateYLabels()
    {
        if (_yLabels == null) return;
        
        int nbLabels = _yLabels.Length;
        float yAxisMaxValue = GetYAxisMaxValue();
        
        for (int i = 0; i < nbLabels; i++)
        {
            
            // Labels are spaced evenly from 0 to the axis maximum: 5 labels with a maximum of 200
            // read 0, 50, 100, 150, 200. With one label, the i == 0 branch avoids dividing by
            // zero.
            float labelValue = i == 0 ? 0 : yAxisMaxValue * (i / ((float) nbLabels - 1));
            _yLabels[i].text = GetValueString(labelValue);
        }
    }

    private string GetValueString(float value)
    {
        string percentSymbol = _addPercentSymbolToBarValue ? "%" : "";
        return AMTools.FormatNumberWithSeparator(value) + percentSymbol;
    }

    private UISpriteStyleData GetStyle(float value)
    {
        // The first threshold is the fallback when the value exceeds none of them, so the array
        // must not be empty.
        UISpriteStyleData retVal = _styleThresholds[0].Style; //Default one

        float maxMinVal = float.MinValue;
        for (int i = 0; i < _styleThresholds.Length; i++)
        {
            float minVal = _styleThresholds[i].MinValue;
            // Keeps the highest MinValue strictly below the value, whatever the array order. With
            // thresholds 0, 50 and 80, a value of 60 gets the 50 style and a value of exactly 50
            // gets the 0 style.
            if (value > minVal && minVal > maxMinVal)
            {
                maxMinVal = minVal;
                retVal = _styleThresholds[i].Style;
            }
        }
        return retVal;
    }
    
    
    [System.Serializable]
    private class StyleThreshold
    {
        [Tooltip("Should be strictly superior to this value to apply the color")]
        public float MinValue;
        public UISpriteStyleData Style;
    }
}
