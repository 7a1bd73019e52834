/*
 * Maps the slider's 0–1 input into a configurable [_sliderMinValue, _sliderMaxValue] range, so the
 * bar and thumb never show less than the minimum. Set rescales and clamps the incoming value,
 * stores it, notifies onChange listeners and then calls ForceUpdate. ForceUpdate draws the
 * foreground, either as a fill amount or as a draw region, and places the thumb between the padded
 * edges of the foreground or background. PercentageValue maps the stored value back to 0–1.
 */
using UnityEngine;

/// <summary>
/// UISlider modifié pour ne pas permettre à la slide bar de passer en dessous d'une certaine valeur que l'on paramètre
/// </summary>
public class BetterUISlider : UISlider
{
    /// <summary>
    /// Tolerance for treating two slider values as equal in Set, so tiny float differences trigger
    /// no notification or redraw.
    /// </summary>
    private const float Epsilon = 0.000001f;

    /// <summary>
    /// These bounds clamp every value Set stores. Equal bounds collapse every input to the same
    /// value.
    /// </summary>
    [SerializeField] private float _sliderMinValue;
    [SerializeField] private float _sliderMaxValue = 1;
    /// <summary>
    /// When true, a non-filled foreground is hidden (alpha 0) once the raw value drops below 0.001,
    /// even though the clamped minimum would still draw a strip.
    /// </summary>
    [SerializeField] private bool _foregroundCanBeTurnedOff = true;

    /// <summary>
    /// Updating the bar and the thumb value
    /// </summary>
    public override void ForceUpdate()
    {
        mIsDirty = false;
        var turnOffForeground = false;

        if (mFG != null)
        {
            // Filled sprites are driven through fillAmount; any other widget is cropped through
            // drawRegion.
            var w = mFG as UIBasicSprite;

            if (isHorizontal)
            {
                if (w != null && w.type == UIBasicSprite.Type.Filled)
                {
                    // Only a straight horizontal or vertical fill is forced to match the slider's
                    // orientation; other fill directions keep their own but still receive the fill
                    // amount.
                    if (w.fillDirection == UIBasicSprite.FillDirection.Horizontal ||
                        w.fillDirection == UIBasicSprite.FillDirection.Vertical)
                    {
                        w.fillDirection = UIBasicSprite.FillDirection.Horizontal;
                        w.invert = isInverted;
                    }

                    w.fillAmount = ClampedValue;
                }
                else
                {
                    // drawRegion is (left, bottom, right, top) in 0–1. For example, min 0.1, max 1
                    // and value 0.05 give (0, 0, 0.1, 1) when not inverted, so a tenth of the bar
                    // still shows.
                    mFG.drawRegion = isInverted
                        ? new Vector4(InverseValueClamped, 0f, 1f, 1f)
                        : new Vector4(0f, 0f, ClampedValue, 1f);

                    mFG.alpha = 1f;
                    // Tests the raw value rather than ClampedValue, so the minimum strip is drawn
                    // but then hidden when the real value is near zero.
                    turnOffForeground = _foregroundCanBeTurnedOff && value < 0.001f;
                }
            }
            else if (w != null && w.type == UIBasicSprite.Type.Filled)
            {
                if (w.fillDirection == UIBasicSprite.FillDirection.Horizontal ||
                    w.fillDirection == UIBasicSprite.FillDirection.Vertical)
                {
                    w.fillDirection = UIBasicSprite.FillDirection.Vertical;
                    w.invert = isInverted;
                }

                // The vertical filled branch uses the raw value, so the min and max bounds do not
                // apply to the fill amount here.
                w.fillAmount = value;
            }
            else
            {
                mFG.drawRegion = isInverted
                    ? new Vector4(0f, InverseValueClamped, 1f, 1f)
                    : new Vector4(0f, 0f, 1f, ClampedValue);
                mFG.alpha = 1f;
                turnOffForeground = _foregroundCanBeTurnedOff && value < 0.001f;
            }
        }

        if (thumb != null)
            if (mFG != null || mBG != null)
            {
                // The foreground is used as the thumb's track when present, otherwise the
                // background.
                var corners = mFG != null ? mFG.localCorners : mBG.localCorners;
                var thumbPadding = mFG != null ? mFG.border : mBG.border;
                // Shrink the local corners by thumbPadding
                corners[0].x += thumbPadding.x;
                corners[1].x += thumbPadding.x;
                corners[2].x -= thumbPadding.z;
                corners[3].x -= thumbPadding.z;

                // localCorners run bottom-left, top-left, top-right, bottom-right. Because of that
                // order, the bottom padding raises corners 0 and 3 and the top padding lowers
                // corners 1 and 2.
                corners[0].y += thumbPadding.y;
                corners[1].y -= thumbPadding.w;
                corners[2].y -= thumbPadding.w;
                corners[3].y += thumbPadding.y;

                var t = mFG != null ? mFG.cachedTransform : mBG.cachedTransform;
                for (var i = 0; i < 4; i++) corners[i] = t.TransformPoint(corners[i]);

                if (isHorizontal)
                {
                    // v0 is the middle of the left edge and v1 the middle of the right edge. The
                    // thumb sits at the clamped fraction between them.
                    var v0 = Vector3.Lerp(corners[0], corners[1], 0.5f);
                    var v1 = Vector3.Lerp(corners[2], corners[3], 0.5f);
                    SetThumbPosition(Vector3.Lerp(v0, v1, isInverted ? InverseValueClamped : ClampedValue));
                }
                else
                {
                    // For a vertical slider, v0 is the middle of the bottom edge and v1 the middle
                    // of the top edge.
                    var v0 = Vector3.Lerp(corners[0], corners[3], 0.5f);
                    var v1 = Vector3.Lerp(corners[1], corners[2], 0.5f);
                    SetThumbPosition(Vector3.Lerp(v0, v1,
                        isInverted ? Mathf.Clamp(1f - value, _sliderMinValue, _sliderMaxValue) : ClampedValue));
                }
            }

        // Applied last so it overrides the alpha of 1 set above.
        if (turnOffForeground) mFG.alpha = 0;
    }

    public override void Set(float val, bool notify = true)
    {
        // Rescales from 0–1 into the range: with min 0.2 and max 1, an input of 0.5 becomes 0.5 ×
        // 0.8 + 0.2 = 0.6. An input of 1.5 becomes 1.4 and is then clamped to 1.
        val = val * (_sliderMaxValue - _sliderMinValue) + _sliderMinValue;
        val = Mathf.Clamp(val, _sliderMinValue, _sliderMaxValue);
        if (Mathf.Abs(mValue - val) > Epsilon)
        {
            var before = value;
            mValue = val;
            // Listeners and the redraw run only once mStarted is set and only if the public value
            // actually moved.
            if (mStarted && Mathf.Abs(before - value) > Epsilon)
            {
                if (notify && NGUITools.GetActive(this) && EventDelegate.IsValid(onChange))
                {
                    // current is set around the callbacks so handlers can read which slider fired,
                    // then reset to null.
                    current = this;
                    EventDelegate.Execute(onChange);
                    current = null;
                }

                // The redraw happens even when notify is false; only the callbacks are skipped.
                ForceUpdate();
            }
        }
    }

    private float ClampedValue => Mathf.Clamp(value, _sliderMinValue, _sliderMaxValue);

    private float InverseValueClamped => Mathf.Clamp(1 - value, _sliderMinValue, _sliderMaxValue);

    /// <summary>
    /// Inverse of the rescale in Set: min 0.2, max 1 and value 0.6 give (0.6 − 0.2) / 0.8 = 0.5.
    /// </summary>
    public float PercentageValue => (ClampedValue - _sliderMinValue) / (_sliderMaxValue - _sliderMinValue);
}
