// Stand-in for NGUI (Tasharen): UIProgressBar, UISlider and UIScrollBar keep a 0..1 value (with steps), fire onChange
// (once when the bar starts, so a value set before Start is announced, then on each change) and size their foreground
// sprite; a drag on the thumb or background (UIEventListener; the slider's own object without one) moves the value.
using System.Collections.Generic;
using UnityEngine;

public class UIProgressBar : MonoBehaviour
{
    public enum FillDirection { LeftToRight, RightToLeft, BottomToTop, TopToBottom }
    public delegate void OnDragFinished();

    public static UIProgressBar current;

    public Transform thumb;
    [SerializeField] protected UIWidget mBG;
    [SerializeField] protected UIWidget mFG;
    [SerializeField] protected float mValue = 1f;
    [SerializeField] protected FillDirection mFill = FillDirection.LeftToRight;
    public int numberOfSteps;
    public List<EventDelegate> onChange = new List<EventDelegate>();
    public OnDragFinished onDragFinished;
    protected bool mStarted;
    protected bool mIsDirty;

    public UIWidget backgroundWidget { get => mBG; set => mBG = value; }
    public UIWidget foregroundWidget { get => mFG; set => mFG = value; }
    public FillDirection fillDirection { get => mFill; set { mFill = value; ForceUpdate(); } }
    public bool isHorizontal => mFill == FillDirection.LeftToRight || mFill == FillDirection.RightToLeft;
    public bool isInverted => mFill == FillDirection.RightToLeft || mFill == FillDirection.TopToBottom;

    public float value
    {
        get => numberOfSteps > 1 ? Mathf.Round(mValue * (numberOfSteps - 1)) / (numberOfSteps - 1) : mValue;
        set => Set(value);
    }

    public float alpha
    {
        get => mFG != null ? mFG.alpha : mBG != null ? mBG.alpha : 1f;
        set
        {
            if (mFG != null) mFG.alpha = value;
            if (mBG != null) mBG.alpha = value;
            if (thumb != null) { UIWidget w = NGUITools.Peek<UIWidget>(thumb.gameObject); if (w != null) w.alpha = value; }
        }
    }

    protected virtual void Start()
    {
        mStarted = true;
        if (current == null) Notify();
        ForceUpdate();
    }

    public virtual void Set(float val, bool notify = true)
    {
        val = Mathf.Clamp01(val);
        if (mValue == val) return;
        float before = value;
        mValue = val;
        if (!mStarted || before == value) return;
        if (notify && NGUITools.GetActive(this)) Notify();
        ForceUpdate();
    }

    private void Notify()
    {
        if (!EventDelegate.IsValid(onChange)) return;
        UIProgressBar prev = current;
        current = this;
        try { EventDelegate.Execute(onChange); }
        finally { current = prev; }
    }

    /// <summary>Sizes the foreground for the value and puts the thumb at its end.</summary>
    public virtual void ForceUpdate()
    {
        mIsDirty = false;
        float v = value;
        if (mFG != null)
        {
            UIBasicSprite s = mFG as UIBasicSprite;
            if (s != null && s.type == UIBasicSprite.Type.Filled) { s.invert = isInverted; s.fillAmount = v; }
            else if (isHorizontal) mFG.drawRegion = isInverted ? new Vector4(1f - v, 0f, 1f, 1f) : new Vector4(0f, 0f, v, 1f);
            else mFG.drawRegion = isInverted ? new Vector4(0f, 1f - v, 1f, 1f) : new Vector4(0f, 0f, 1f, v);
        }
        UIWidget w = mFG != null ? mFG : mBG;
        if (thumb != null && w != null)
        {
            Vector3[] c = w.localCorners;
            float t = isInverted ? 1f - v : v;
            Vector3 local = isHorizontal
                ? Vector3.Lerp((c[0] + c[1]) * 0.5f, (c[2] + c[3]) * 0.5f, t)
                : Vector3.Lerp((c[0] + c[3]) * 0.5f, (c[1] + c[2]) * 0.5f, t);
            SetThumbPosition(w.cachedTransform.TransformPoint(local));
        }
    }

    protected void SetThumbPosition(Vector3 worldPos)
    {
        Transform p = thumb.parent;
        thumb.localPosition = p != null ? p.InverseTransformPoint(worldPos) : worldPos;
    }

    float mPressValue;
    Vector2 mDragged;

    /// <summary>The pointer pressed on the bar: a drag moves the value from here by the pointer's way over the bar's size.</summary>
    protected void OnPressAt() { mPressValue = mValue; mDragged = Vector2.zero; }

    protected void OnDragBy(Vector2 delta)
    {
        UIWidget w = mBG != null ? mBG : mFG != null ? mFG : GetComponent<UIWidget>();   // the slider's own widget, where its collider is
        if (w == null) return;
        mDragged += delta;
        float d = isHorizontal ? mDragged.x / Mathf.Max(1, w.width) : mDragged.y / Mathf.Max(1, w.height);
        value = mPressValue + (isInverted ? -d : d);
    }

    protected void DragEnded()
    {
        if (onDragFinished == null) return;
        UIProgressBar prev = current;
        current = this;
        try { onDragFinished(); }
        finally { current = prev; }
    }
}

public class UISlider : UIProgressBar
{
    protected override void Start()
    {
        ResetDragEvent();
        base.Start();
    }

    /// <summary>Hooks the thumb and the background drags again, after the listeners were removed (game's NGUI edit);
    /// without a background the slider's own object takes the drags.</summary>
    public void ResetDragEvent()
    {
        foreach (Component c in new Component[] { mBG != null ? mBG : (Component)this, thumb })
        {
            if (c == null) continue;
            UIEventListener l = UIEventListener.Get(c.gameObject);
            l.onDrag = (go, delta) => OnDragBy(delta);
            l.onPress = (go, pressed) => { if (pressed) OnPressAt(); else DragEnded(); };
        }
    }
}

public class UIScrollBar : UISlider
{
    [SerializeField] protected float mSize = 1f;
    public float barSize { get => mSize; set { mSize = Mathf.Clamp01(value); ForceUpdate(); } }
}
