// Stand-in for NGUI (Tasharen): UITweener and the Tween* components move their value from `from` to `to` over frames
// (after a delay, forward or reverse, once / loop / ping-pong) and fire onFinished; TypewriterEffect reveals a label's
// text a few characters a second.
using System.Collections.Generic;
using UnityEngine;

namespace AnimationOrTween
{
    public enum Direction { Reverse = -1, Toggle = 0, Forward = 1 }
    public enum Trigger { OnClick, OnHover, OnPress, OnHoverTrue, OnHoverFalse, OnPressTrue, OnPressFalse, OnActivate, OnActivateTrue, OnActivateFalse, OnDoubleClick, OnSelect, OnSelectTrue, OnSelectFalse }
    public enum EnableCondition { DoNothing, EnableThenPlay, IgnoreDisabledState }
    public enum DisableCondition { DisableAfterReverse = -1, DoNotDisable = 0, DisableAfterForward = 1 }
}

public abstract class UITweener : MonoBehaviour
{
    public enum Method { Linear, EaseIn, EaseOut, EaseInOut, BounceIn, BounceOut }
    public enum Style { Once, Loop, PingPong }

    public static UITweener current;

    public Method method = Method.Linear;
    public Style style = Style.Once;
    public AnimationCurve animationCurve = new AnimationCurve(new Keyframe(0f, 0f, 0f, 1f), new Keyframe(1f, 1f, 1f, 0f));
    public bool ignoreTimeScale = true;
    public float delay;
    public float duration = 1f;
    public int tweenGroup;
    public List<EventDelegate> onFinished = new List<EventDelegate>();

    bool mStarted;
    float mDelayLeft;
    float mAmountPerDelta = 1000f;
    float mFactor;

    public float amountPerDelta
    {
        get
        {
            if (duration <= 0f) return 1000f * Mathf.Sign(mAmountPerDelta);
            float a = 1f / duration;
            if (Mathf.Abs(mAmountPerDelta) != a) mAmountPerDelta = a * Mathf.Sign(mAmountPerDelta);
            return mAmountPerDelta;
        }
    }

    public float tweenFactor { get => mFactor; set => mFactor = Mathf.Clamp01(value); }

    public AnimationOrTween.Direction direction =>
        amountPerDelta < 0f ? AnimationOrTween.Direction.Reverse : AnimationOrTween.Direction.Forward;

    protected virtual void Start() => DoUpdate();

    protected virtual void Update() => DoUpdate();

    void DoUpdate()
    {
        float delta = ignoreTimeScale ? Time.unscaledDeltaTime : Time.deltaTime;
        if (!mStarted)
        {
            mStarted = true;
            mDelayLeft = delay;
            delta = 0f;
        }
        if (mDelayLeft > 0f)
        {
            mDelayLeft -= delta;
            if (mDelayLeft > 0f) return;
            delta = -mDelayLeft;
        }
        float apd = amountPerDelta;
        mFactor += duration <= 0f ? apd : apd * delta;
        if (style == Style.Loop)
        {
            if (mFactor > 1f) mFactor -= Mathf.Floor(mFactor);
            else if (mFactor < 0f) mFactor -= Mathf.Floor(mFactor);
        }
        else if (style == Style.PingPong)
        {
            if (mFactor > 1f) { mFactor = 1f - (mFactor - Mathf.Floor(mFactor)); mAmountPerDelta = -mAmountPerDelta; }
            else if (mFactor < 0f) { mFactor = -mFactor; mFactor -= Mathf.Floor(mFactor); mAmountPerDelta = -mAmountPerDelta; }
        }
        if (style == Style.Once && (duration <= 0f || mFactor > 1f || mFactor < 0f))
        {
            mFactor = Mathf.Clamp01(mFactor);
            Sample(mFactor, true);
            enabled = false;
            mStarted = false;
            if (current != this)
            {
                UITweener prev = current;
                current = this;
                try { EventDelegate.Execute(onFinished); }
                finally { current = prev; }
            }
        }
        else Sample(mFactor, false);
    }

    public void AddOnFinished(EventDelegate.Callback del) => EventDelegate.Add(onFinished, del);
    public void AddOnFinished(EventDelegate del) => EventDelegate.Add(onFinished, del);

    /// <summary>Applies the tween at a factor (0 = from, 1 = to), through the method or the curve.</summary>
    public void Sample(float factor, bool isFinished)
    {
        float val = Mathf.Clamp01(factor);
        switch (method)
        {
            case Method.EaseIn: val = 1f - Mathf.Sin(0.5f * Mathf.PI * (1f - val)); break;
            case Method.EaseOut: val = Mathf.Sin(0.5f * Mathf.PI * val); break;
            case Method.EaseInOut: val = val - Mathf.Sin(val * 2f * Mathf.PI) / (2f * Mathf.PI); break;
            case Method.BounceIn: val = Bounce(val); break;
            case Method.BounceOut: val = 1f - Bounce(1f - val); break;
        }
        OnUpdate(animationCurve != null && animationCurve.length > 0 ? animationCurve.Evaluate(val) : val, isFinished);
    }

    static float Bounce(float val)
    {
        if (val < 0.363636f) return 7.5685f * val * val;
        if (val < 0.727272f) { val -= 0.545454f; return 7.5625f * val * val + 0.75f; }
        if (val < 0.909090f) { val -= 0.818181f; return 7.5625f * val * val + 0.9375f; }
        val -= 0.9545454f;
        return 7.5625f * val * val + 0.984375f;
    }

    public void Play() => Play(true);

    public void Play(bool forward)
    {
        float apd = Mathf.Abs(amountPerDelta);
        mAmountPerDelta = forward ? apd : -apd;
        enabled = true;
        Update();
    }

    public void PlayForward() => Play(true);
    public void PlayReverse() => Play(false);

    public void Toggle()
    {
        if (mFactor > 0f) mAmountPerDelta = -amountPerDelta;
        else mAmountPerDelta = Mathf.Abs(amountPerDelta);
        enabled = true;
    }

    public void ResetToBeginning()
    {
        mStarted = false;
        mFactor = amountPerDelta < 0f ? 1f : 0f;
        Sample(mFactor, false);
    }

    protected abstract void OnUpdate(float factor, bool isFinished);

    public virtual void SetStartToCurrentValue() { }
    public virtual void SetEndToCurrentValue() { }

    public static T Begin<T>(GameObject go, float duration, float delay = 0f) where T : UITweener
    {
        T comp = go.GetComponent<T>();
        if (comp != null && comp.tweenGroup != 0)
        {
            comp = null;
            foreach (T t in go.GetComponents<T>()) if (t != null && t.tweenGroup == 0) { comp = t; break; }
        }
        if (comp == null) comp = go.AddComponent<T>();
        comp.mStarted = false;
        comp.mFactor = 0f;
        comp.duration = duration;
        comp.delay = delay;
        comp.mAmountPerDelta = Mathf.Abs(comp.amountPerDelta);
        comp.style = Style.Once;
        comp.animationCurve = new AnimationCurve(new Keyframe(0f, 0f, 0f, 1f), new Keyframe(1f, 1f, 1f, 0f));
        comp.onFinished.Clear();
        comp.enabled = true;
        return comp;
    }
}

public class TweenAlpha : UITweener
{
    public float from = 1f;
    public float to = 1f;

    UIRect Rect => NGUITools.Peek<UIRect>(gameObject);

    public float value
    {
        get { UIRect r = Rect; return r != null ? r.alpha : 1f; }
        set { UIRect r = Rect; if (r != null) r.alpha = value; }
    }

    protected override void OnUpdate(float factor, bool isFinished) => value = Mathf.Lerp(from, to, factor);
    public override void SetStartToCurrentValue() => from = value;
    public override void SetEndToCurrentValue() => to = value;

    public static TweenAlpha Begin(GameObject go, float duration, float alpha, float delay = 0f)
    {
        TweenAlpha comp = Begin<TweenAlpha>(go, duration, delay);
        comp.from = comp.value;
        comp.to = alpha;
        if (duration <= 0f) { comp.Sample(1f, true); comp.enabled = false; }
        return comp;
    }
}

public class TweenColor : UITweener
{
    public Color from = Color.white;
    public Color to = Color.white;

    public Color value
    {
        get { UIWidget w = NGUITools.Peek<UIWidget>(gameObject); return w != null ? w.color : Color.white; }
        set { UIWidget w = NGUITools.Peek<UIWidget>(gameObject); if (w != null) w.color = value; }
    }

    protected override void OnUpdate(float factor, bool isFinished) => value = Color.Lerp(from, to, factor);
    public override void SetStartToCurrentValue() => from = value;
    public override void SetEndToCurrentValue() => to = value;
}

public class TweenPosition : UITweener
{
    public Vector3 from;
    public Vector3 to;
    public bool worldSpace;

    public Vector3 value
    {
        get => worldSpace ? transform.position : transform.localPosition;
        set { if (worldSpace) transform.position = value; else transform.localPosition = value; }
    }

    protected override void OnUpdate(float factor, bool isFinished) => value = from * (1f - factor) + to * factor;
    public override void SetStartToCurrentValue() => from = value;
    public override void SetEndToCurrentValue() => to = value;
}

public class TweenScale : UITweener
{
    public Vector3 from = Vector3.one;
    public Vector3 to = Vector3.one;

    public Vector3 value { get => transform.localScale; set => transform.localScale = value; }

    protected override void OnUpdate(float factor, bool isFinished) => value = from * (1f - factor) + to * factor;
    public override void SetStartToCurrentValue() => from = value;
    public override void SetEndToCurrentValue() => to = value;
}

public class TweenRotation : UITweener
{
    public Vector3 from;
    public Vector3 to;

    public Quaternion value { get => transform.localRotation; set => transform.localRotation = value; }

    protected override void OnUpdate(float factor, bool isFinished) =>
        value = Quaternion.Euler(new Vector3(Mathf.Lerp(from.x, to.x, factor), Mathf.Lerp(from.y, to.y, factor), Mathf.Lerp(from.z, to.z, factor)));

    public override void SetStartToCurrentValue() => from = value.eulerAngles;
    public override void SetEndToCurrentValue() => to = value.eulerAngles;
}

public class TweenHeight : UITweener
{
    public int from = 100;
    public int to = 100;

    public int value
    {
        get { UIWidget w = NGUITools.Peek<UIWidget>(gameObject); return w != null ? w.height : 0; }
        set { UIWidget w = NGUITools.Peek<UIWidget>(gameObject); if (w != null) w.height = value; }
    }

    protected override void OnUpdate(float factor, bool isFinished) => value = Mathf.RoundToInt(from * (1f - factor) + to * factor);
    public override void SetStartToCurrentValue() => from = value;
    public override void SetEndToCurrentValue() => to = value;
}

public class TweenWidth : UITweener
{
    public int from = 100;
    public int to = 100;

    public int value
    {
        get { UIWidget w = NGUITools.Peek<UIWidget>(gameObject); return w != null ? w.width : 0; }
        set { UIWidget w = NGUITools.Peek<UIWidget>(gameObject); if (w != null) w.width = value; }
    }

    protected override void OnUpdate(float factor, bool isFinished) => value = Mathf.RoundToInt(from * (1f - factor) + to * factor);
    public override void SetStartToCurrentValue() => from = value;
    public override void SetEndToCurrentValue() => to = value;
}

/// <summary>Reveals the text of the UILabel on the same object charsPerSecond characters a second (encoding tags at once).</summary>
public class TypewriterEffect : MonoBehaviour
{
    public static TypewriterEffect current;

    public int charsPerSecond = 20;
    public float delayOnPeriod;
    public List<EventDelegate> onFinished = new List<EventDelegate>();

    UILabel mLabel;
    string mFullText = "";
    int mCurrentOffset;
    float mNextChar;
    bool mActive;
    bool mReset = true;

    public bool isActive => mActive;

    UILabel Label => mLabel != null ? mLabel : (mLabel = GetComponent<UILabel>());

    public void ResetToBeginning()
    {
        Finish();
        mReset = true;
        mActive = true;
        mNextChar = 0f;
    }

    /// <summary>Shows the whole text at once and fires onFinished.</summary>
    public void Finish()
    {
        if (!mActive) return;
        mActive = false;
        if (!mReset) { mCurrentOffset = mFullText.Length; if (Label != null) Label.text = mFullText; }
        Fire();
    }

    /// <summary>Writes a new text from its start (game's NGUI edit).</summary>
    public void StartEffect(string text)
    {
        if (Label != null) Label.text = text;
        mReset = true;
        mActive = true;
        mNextChar = 0f;
        enabled = true;
    }

    /// <summary>Appends text and writes on from where the effect is (game's NGUI edit).</summary>
    public void ContinueEffect(string text)
    {
        if (mReset) { StartEffect(text); return; }
        mFullText += text;
        mActive = true;
        enabled = true;
    }

    /// <summary>Clears the label and stops the effect (game's NGUI edit).</summary>
    public void Clean()
    {
        mActive = false;
        mReset = true;
        mFullText = "";
        mCurrentOffset = 0;
        if (Label != null) Label.text = "";
    }

    void OnEnable() { mReset = true; mActive = true; }

    void Update()
    {
        if (!mActive || Label == null) return;
        if (mReset)
        {
            mCurrentOffset = 0;
            mReset = false;
            mFullText = Label.text ?? "";
            mNextChar = 0f;
        }
        // Characters are timed with the scaled Time.deltaTime here, so a paused or slowed time
        // scale slows the writing. NGUI's TypewriterEffect times characters on its unscaled
        // RealTime clock.
        float dt = Time.deltaTime;
        mNextChar -= dt;
        while (mCurrentOffset < mFullText.Length && mNextChar <= 0f)
        {
            // Here any span from '[' to the next ']' is skipped whole, whether or not the label
            // supports encoding. NGUI skips only the tags that NGUIText.ParseSymbol recognises,
            // and only when encoding is on.
            if (mFullText[mCurrentOffset] == '[')
            {
                int close = mFullText.IndexOf(']', mCurrentOffset);
                if (close > 0) { mCurrentOffset = close + 1; continue; }
            }
            mCurrentOffset++;
            float step = 1f / Mathf.Max(1, charsPerSecond);
            char last = mFullText[mCurrentOffset - 1];
            if (delayOnPeriod > 0f && (last == '.' || last == '!' || last == '?')) step += delayOnPeriod;
            mNextChar += step;
        }
        Label.text = mFullText.Substring(0, Mathf.Min(mCurrentOffset, mFullText.Length));
        if (mCurrentOffset >= mFullText.Length)
        {
            mActive = false;
            Fire();
        }
    }

    void Fire()
    {
        TypewriterEffect prev = current;
        current = this;
        try { EventDelegate.Execute(onFinished); }
        finally { current = prev; }
    }
}
