// Stand-in for NGUI (Tasharen): UIRect, UIWidget, UILabel, UISprite, UITexture, UI2DSprite and UIPanel hold their
// state (text, colour, alpha, sprite, texture, size, depth, pivot, anchors, clipping) and draw nothing.
using System.Collections.Generic;
using System.Text.RegularExpressions;
using UnityEngine;

public abstract class UIRect : MonoBehaviour
{
    public class AnchorPoint
    {
        public Transform target;
        public float relative;
        public int absolute;
        public AnchorPoint() { }
        public AnchorPoint(float relative) { this.relative = relative; }
        public void Set(Transform target, float relative, int absolute) { this.target = target; this.relative = relative; this.absolute = absolute; }
    }

    public AnchorPoint leftAnchor = new AnchorPoint();
    public AnchorPoint rightAnchor = new AnchorPoint(1f);
    public AnchorPoint bottomAnchor = new AnchorPoint();
    public AnchorPoint topAnchor = new AnchorPoint(1f);

    public GameObject cachedGameObject => gameObject;
    public Transform cachedTransform => transform;
    public abstract float alpha { get; set; }

    /// <summary>The nearest UIRect above this one.</summary>
    public UIRect parent
    {
        get
        {
            Transform p = transform.parent;
            return p != null ? p.GetComponentInParent<UIRect>() : null;
        }
    }

    public void SetAnchor(GameObject go, int left, int bottom, int right, int top)
    {
        Transform t = go != null ? go.transform : null;
        leftAnchor.Set(t, 0f, left);
        rightAnchor.Set(t, 1f, right);
        bottomAnchor.Set(t, 0f, bottom);
        topAnchor.Set(t, 1f, top);
        ResetAndUpdateAnchors();
    }

    /// <summary>Fits the rectangle to its anchor targets that are widgets (no layout engine beyond that).</summary>
    public virtual void ResetAndUpdateAnchors()
    {
        UIWidget self = this as UIWidget;
        // Anything happens only when the left and right anchors share one target that carries a
        // UIWidget. Even then, only the size changes and the position is never moved. NGUI's
        // anchoring also places the rect and accepts panels and cameras as targets.
        if (self == null || leftAnchor.target == null || leftAnchor.target != rightAnchor.target) return;
        UIWidget w = NGUITools.Peek<UIWidget>(leftAnchor.target.gameObject);
        if (w == null) return;
        self.width = Mathf.Max(2, Mathf.RoundToInt(w.width * (rightAnchor.relative - leftAnchor.relative)) + rightAnchor.absolute - leftAnchor.absolute);
        if (bottomAnchor.target == leftAnchor.target)
            self.height = Mathf.Max(2, Mathf.RoundToInt(w.height * (topAnchor.relative - bottomAnchor.relative)) + topAnchor.absolute - bottomAnchor.absolute);
    }
}

public class UIWidget : UIRect
{
    public enum Pivot { TopLeft, Top, TopRight, Left, Center, Right, BottomLeft, Bottom, BottomRight }
    public enum AspectRatioSource { Free, BasedOnWidth, BasedOnHeight }

    [SerializeField] protected Color mColor = Color.white;
    [SerializeField] protected Pivot mPivot = Pivot.Center;
    [SerializeField] protected int mWidth = 100;
    [SerializeField] protected int mHeight = 100;
    [SerializeField] protected int mDepth;
    public AspectRatioSource keepAspectRatio = AspectRatioSource.Free;
    public float aspectRatio = 1f;
    public bool autoResizeBoxCollider;
    public Vector4 drawRegion = new Vector4(0f, 0f, 1f, 1f);
    public UIPanel panel;
    UIDrawCall mDrawCall;
    /// <summary>The draw call of the widget: holds the material it is drawn with (nothing is drawn).</summary>
    public UIDrawCall drawCall => mDrawCall ??= new UIDrawCall { dynamicMaterial = new Material { mainTexture = mainTexture } };

    public Color color { get => mColor; set { mColor = value; } }
    public override float alpha { get => mColor.a; set { mColor.a = value; } }
    public Pivot pivot { get => mPivot; set => mPivot = value; }
    public int depth { get => mDepth; set => mDepth = value; }
    public virtual int minWidth => 2;
    public virtual int minHeight => 2;
    public virtual Vector4 border { get => Vector4.zero; set { } }
    public virtual Texture mainTexture { get => null; set { } }

    public int width
    {
        get => mWidth;
        set
        {
            mWidth = Mathf.Max(minWidth, value);
            if (keepAspectRatio == AspectRatioSource.BasedOnWidth) mHeight = Mathf.RoundToInt(mWidth / aspectRatio);
            if (autoResizeBoxCollider) ResizeCollider();
        }
    }

    public int height
    {
        get => mHeight;
        set
        {
            mHeight = Mathf.Max(minHeight, value);
            if (keepAspectRatio == AspectRatioSource.BasedOnHeight) mWidth = Mathf.RoundToInt(mHeight * aspectRatio);
            if (autoResizeBoxCollider) ResizeCollider();
        }
    }

    public void SetDimensions(int w, int h) { width = w; height = h; }

    public Vector2 localSize => new Vector2(mWidth, mHeight);

    public Vector2 pivotOffset
    {
        get
        {
            int i = (int)mPivot;
            return new Vector2((i % 3) * 0.5f, 1f - (i / 3) * 0.5f);
        }
    }

    /// <summary>Bottom-left, top-left, top-right, bottom-right in local space.</summary>
    public Vector3[] localCorners
    {
        get
        {
            Vector2 po = pivotOffset;
            float x0 = -po.x * mWidth, y0 = -po.y * mHeight, x1 = x0 + mWidth, y1 = y0 + mHeight;
            return new[] { new Vector3(x0, y0), new Vector3(x0, y1), new Vector3(x1, y1), new Vector3(x1, y0) };
        }
    }

    /// <summary>
    /// Only the widget's own colour alpha counts here. NGUI's isVisible also takes in the parents'
    /// and panel's alpha and the panel clipping.
    /// </summary>
    public bool isVisible => enabled && gameObject.activeInHierarchy && mColor.a > 0.001f;

    public virtual void MarkAsChanged() { }

    public void ResizeCollider()
    {
        BoxCollider box = NGUITools.Peek<BoxCollider>(gameObject);
        if (box == null) return;
        Vector2 po = pivotOffset;
        box.size = new Vector3(mWidth, mHeight, box.size.z);
        box.center = new Vector3((0.5f - po.x) * mWidth, (0.5f - po.y) * mHeight, box.center.z);
    }

    public virtual void MakePixelPerfect()
    {
        // For a UI2DSprite this takes the size of the whole texture behind the sprite. NGUI's
        // UI2DSprite instead sizes itself to the sprite's own rect.
        Texture tex = mainTexture;
        if (tex != null) SetDimensions(tex.width, tex.height);
    }
}

public class UIBasicSprite : UIWidget
{
    public enum Type { Simple, Sliced, Tiled, Filled, Advanced }
    public enum FillDirection { Horizontal, Vertical, Radial90, Radial180, Radial360 }
    public enum GradientDirection { Vertical, Horizontal }

    public Type type = Type.Simple;
    public FillDirection fillDirection = FillDirection.Radial360;
    public bool invert;
    public Color gradientTop = Color.white;
    public Color gradientBottom = new Color(0.7f, 0.7f, 0.7f);
    public GradientDirection gradientDirection = GradientDirection.Vertical;
    float mFillAmount = 1f;

    public float fillAmount { get => mFillAmount; set => mFillAmount = Mathf.Clamp01(value); }
}

public class UISpriteData
{
    public string name = "Sprite";
    public int x, y, width, height;
    public int borderLeft, borderRight, borderTop, borderBottom;
    public int paddingLeft, paddingRight, paddingTop, paddingBottom;
}

public class UISprite : UIBasicSprite
{
    [SerializeField] UIAtlas mAtlas;
    [SerializeField] string mSpriteName;

    public UIAtlas atlas { get => mAtlas; set => mAtlas = value; }
    public string spriteName { get => mSpriteName; set => mSpriteName = value; }

    public override Vector4 border
    {
        get
        {
            UISpriteData sd = mAtlas != null ? mAtlas.GetSprite(mSpriteName) : null;
            return sd == null ? Vector4.zero : new Vector4(sd.borderLeft, sd.borderBottom, sd.borderRight, sd.borderTop);
        }
        set { }
    }

    public override Texture mainTexture { get => mAtlas != null ? mAtlas.texture : null; set { } }

    public override void MakePixelPerfect()
    {
        UISpriteData sd = mAtlas != null ? mAtlas.GetSprite(mSpriteName) : null;
        if (sd == null || type == Type.Sliced || type == Type.Tiled) return;
        SetDimensions(sd.width + sd.paddingLeft + sd.paddingRight, sd.height + sd.paddingTop + sd.paddingBottom);
    }
}

public class UITexture : UIBasicSprite
{
    [SerializeField] Texture mTexture;
    public Rect uvRect = new Rect(0f, 0f, 1f, 1f);
    public bool fixedAspect;
    Vector4 mBorder;

    public override Texture mainTexture
    {
        get => mTexture;
        set
        {
            mTexture = value;
            if (fixedAspect && value != null && value.height > 0) aspectRatio = (float)value.width / value.height;
        }
    }

    public override Vector4 border { get => mBorder; set => mBorder = value; }
}

public class UI2DSprite : UIBasicSprite
{
    public Sprite sprite2D;
    Vector4 mBorder;
    public override Texture mainTexture { get => sprite2D != null ? sprite2D.texture : null; set { } }
    public override Vector4 border { get => mBorder; set => mBorder = value; }
}

public class UILabel : UIWidget
{
    public enum Overflow { ShrinkContent, ClampContent, ResizeFreely, ResizeHeight }

    [SerializeField] string mText = "";
    [SerializeField] int mFontSize = 16;
    public UIFont bitmapFont;
    public Font trueTypeFont;
    public Overflow overflowMethod = Overflow.ShrinkContent;
    public bool supportEncoding = true;
    /// <summary>The "more" button next to a resource label (game's own NGUI edit).</summary>
    public UIButton moreButton;

    public string text
    {
        get => mText;
        set
        {
            mText = value ?? "";
            if (overflowMethod == Overflow.ResizeFreely) { Vector2 s = printedSize; mWidth = Mathf.Max(2, Mathf.CeilToInt(s.x)); mHeight = Mathf.Max(2, Mathf.CeilToInt(s.y)); }
            else if (overflowMethod == Overflow.ResizeHeight) mHeight = Mathf.Max(2, Mathf.CeilToInt(printedSize.y));
        }
    }

    public int fontSize { get => mFontSize; set => mFontSize = Mathf.Clamp(value, 0, 256); }

    /// <summary>The label itself (the game reaches a resource's label through this).</summary>
    public UILabel label => this;

    /// <summary>Shows the label (the game's resource displays are shown this way).</summary>
    public void Display() => NGUITools.SetActive(gameObject, true);

    /// <summary>Printed text without encoding tags, as NGUIText measures it.</summary>
    public string processedText => supportEncoding ? NGUIText.StripSymbols(mText) : mText;

    public Vector2 printedSize
    {
        get { UpdateNGUIText(); return NGUIText.CalculatePrintedSize(processedText); }
    }

    public void UpdateNGUIText()
    {
        NGUIText.fontSize = mFontSize;
        NGUIText.rectWidth = overflowMethod == Overflow.ResizeFreely ? 1000000 : mWidth;
    }

    public void ProcessText() => UpdateNGUIText();

    public override void MarkAsChanged() => ProcessText();

    public override void MakePixelPerfect()
    {
        if (overflowMethod != Overflow.ResizeFreely) return;
        Vector2 s = printedSize;
        SetDimensions(Mathf.CeilToInt(s.x), Mathf.CeilToInt(s.y));
    }

    /// <summary>Index of the character nearest to a local position, on the label's single-width character grid.</summary>
    public int GetCharacterIndexAtPosition(Vector3 localPos, bool precise)
    {
        // The precise argument is ignored here. In NGUI it changes how the character index is
        // picked.
        string s = processedText;
        if (s.Length == 0) return 0;
        UpdateNGUIText();
        float cw = NGUIText.CharWidth;
        float left = localCorners[0].x, top = localCorners[1].y;
        int perLine = Mathf.Max(1, Mathf.FloorToInt(mWidth / cw));
        int line = Mathf.Max(0, Mathf.FloorToInt((top - localPos.y) / NGUIText.LineHeight));
        int col = Mathf.Clamp(Mathf.FloorToInt((localPos.x - left) / cw), 0, perLine);
        return Mathf.Clamp(line * perLine + col, 0, s.Length);
    }

    public int GetCharacterIndexAtPosition(Vector2 localPos, bool precise) => GetCharacterIndexAtPosition((Vector3)localPos, precise);

    /// <summary>The [url=...] link under a world position: the label's link when it has exactly one.</summary>
    public string GetUrlAtPosition(Vector3 worldPos)
    {
        // The position is ignored here. NGUI looks up the link whose text lies under the given
        // point, so labels with several links can resolve each of them.
        MatchCollection m = Regex.Matches(mText ?? "", @"\[url=([^\]]*)\]");
        return m.Count == 1 ? m[0].Groups[1].Value : null;
    }
}

public class UIPanel : UIRect
{
    public enum Clipping { None, TextureMask, SoftClip, ConstrainButDontClip }

    [SerializeField] float mAlpha = 1f;
    [SerializeField] Vector4 mClipRange = new Vector4(0f, 0f, 300f, 200f);
    [SerializeField] Vector2 mClipOffset;
    public Clipping clipping = Clipping.None;
    public int depth;
    public readonly List<UIWidget> widgets = new List<UIWidget>();

    public override float alpha { get => mAlpha; set => mAlpha = Mathf.Clamp01(value); }
    public Vector4 baseClipRegion { get => mClipRange; set => mClipRange = value; }
    public Vector2 clipOffset { get => mClipOffset; set => mClipOffset = value; }

    public Vector2 GetViewSize()
    {
        // The default clip range has a width of 300, so an unclipped panel here reports 300 by
        // 200. NGUI's GetViewSize returns the clip size only when clipping is on, and the screen
        // size otherwise.
        if (clipping != Clipping.None || mClipRange.z > 0f) return new Vector2(mClipRange.z, mClipRange.w);
        return new Vector2(Screen.width, Screen.height);
    }

    public void SetRect(float x, float y, float width, float height)
    {
        mClipRange = new Vector4(x, y, width, height);
    }

    public void AddWidget(UIWidget w)
    {
        if (w == null || widgets.Contains(w)) return;
        widgets.Add(w);
        w.panel = this;
    }

    public void RemoveWidget(UIWidget w)
    {
        if (w != null && widgets.Remove(w) && w.panel == this) w.panel = null;
    }

    public void SetDirty() { }
    public void Refresh() { }
}
