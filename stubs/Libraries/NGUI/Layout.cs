// Stand-in for NGUI (Tasharen): UIGrid and UITable order and place their children on Reposition; UIScrollView,
// SpringPanel and UICenterOnChild move the content; UIAnchor, UIStretch and UIRoot keep their settings (no screen).
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Lays out, scrolls and springs UI objects with plain transform math: UIGrid and UITable place
/// their children on Reposition, UIScrollView shifts its content and the panel's clip offset
/// together, and SpringPanel, SpringPosition and UICenterOnChild ease positions toward targets
/// frame by frame. UIAnchor, UIStretch and UIRoot only hold their settings.
/// </summary>
public class UIGrid : MonoBehaviour
{
    public enum Arrangement { Horizontal, Vertical, CellSnap }
    public enum Sorting { None, Alphabetic, Horizontal, Vertical, Custom }
    public delegate void OnReposition();

    public Arrangement arrangement = Arrangement.Horizontal;
    public Sorting sorting = Sorting.None;
    public UIWidget.Pivot pivot = UIWidget.Pivot.TopLeft;
    public int maxPerLine;
    public float cellWidth = 200f;
    public float cellHeight = 200f;
    /// <summary>
    /// Reposition here ignores this and always sets positions at once. NGUI's grid uses it to
    /// animate the children to their cells with SpringPosition.
    /// </summary>
    public bool animateSmoothly;
    public bool hideInactive = true;
    /// <summary>
    /// Reposition here ignores this. NGUI's grid uses it to keep its content inside the scroll
    /// view's panel after repositioning.
    /// </summary>
    public bool keepWithinPanel;
    public OnReposition onReposition;
    public System.Comparison<Transform> onCustomSort;
    public bool repositionNow;

    public List<Transform> GetChildList()
    {
        List<Transform> list = new List<Transform>();
        for (int i = 0; i < transform.childCount; i++)
        {
            Transform t = transform.GetChild(i);
            if (!hideInactive || t.gameObject.activeSelf) list.Add(t);
        }
        if (sorting == Sorting.Alphabetic) list.Sort((a, b) => string.CompareOrdinal(a.name, b.name));
        else if (sorting == Sorting.Horizontal) list.Sort((a, b) => a.localPosition.x.CompareTo(b.localPosition.x));
        else if (sorting == Sorting.Vertical) list.Sort((a, b) => b.localPosition.y.CompareTo(a.localPosition.y));
        else if (sorting == Sorting.Custom && onCustomSort != null) list.Sort(onCustomSort);
        return list;
    }

    public Transform GetChild(int index)
    {
        List<Transform> list = GetChildList();
        return index >= 0 && index < list.Count ? list[index] : null;
    }

    public void AddChild(Transform t) => AddChild(t, true);

    public void AddChild(Transform t, bool sort)
    {
        if (t == null) return;
        t.SetParent(transform, false);
        if (sort) Reposition();
    }

    public bool RemoveChild(Transform t)
    {
        if (t == null || t.parent != transform) return false;
        t.SetParent(null, true);
        Reposition();
        return true;
    }

    protected virtual void Start() => Reposition();

    protected virtual void Update()
    {
        if (repositionNow) { repositionNow = false; Reposition(); }
    }

    /// <summary>Puts the children (in sort order) in cells of cellWidth x cellHeight, maxPerLine a line.</summary>
    public virtual void Reposition()
    {
        List<Transform> list = GetChildList();
        int x = 0, y = 0, maxX = 0, maxY = 0;
        foreach (Transform t in list)
        {
            if (arrangement != Arrangement.CellSnap)
            {
                Vector3 pos = arrangement == Arrangement.Horizontal
                    ? new Vector3(cellWidth * x, -cellHeight * y, t.localPosition.z)
                    : new Vector3(cellWidth * y, -cellHeight * x, t.localPosition.z);
                t.localPosition = pos;
            }
            else
            {
                Vector3 p = t.localPosition;
                if (cellWidth > 0) p.x = Mathf.Round(p.x / cellWidth) * cellWidth;
                if (cellHeight > 0) p.y = Mathf.Round(p.y / cellHeight) * cellHeight;
                t.localPosition = p;
            }
            maxX = Mathf.Max(maxX, x);
            maxY = Mathf.Max(maxY, y);
            if (++x >= maxPerLine && maxPerLine > 0) { x = 0; ++y; }
        }
        if (pivot != UIWidget.Pivot.TopLeft && list.Count > 0)
        {
            int i = (int)pivot;
            float w = arrangement == Arrangement.Horizontal ? maxX * cellWidth : maxY * cellWidth;
            float h = arrangement == Arrangement.Horizontal ? maxY * cellHeight : maxX * cellHeight;
            Vector3 shift = new Vector3(-(i % 3) * 0.5f * w, (i / 3) * 0.5f * h, 0f);
            foreach (Transform t in list) t.localPosition += shift;
        }
        onReposition?.Invoke();
    }
}

public class UITable : MonoBehaviour
{
    public enum Direction { Down, Up }
    public enum Sorting { None, Alphabetic, Horizontal, Vertical, Custom }
    public delegate void OnReposition();

    public int columns;
    public Direction direction = Direction.Down;
    public Sorting sorting = Sorting.None;
    public bool hideInactive = true;
    public Vector2 padding = Vector2.zero;
    public OnReposition onReposition;
    public System.Comparison<Transform> onCustomSort;
    public bool repositionNow;

    public List<Transform> GetChildList()
    {
        List<Transform> list = new List<Transform>();
        for (int i = 0; i < transform.childCount; i++)
        {
            Transform t = transform.GetChild(i);
            if (!hideInactive || t.gameObject.activeSelf) list.Add(t);
        }
        if (sorting == Sorting.Alphabetic) list.Sort((a, b) => string.CompareOrdinal(a.name, b.name));
        else if (sorting == Sorting.Horizontal) list.Sort((a, b) => a.localPosition.x.CompareTo(b.localPosition.x));
        else if (sorting == Sorting.Vertical) list.Sort((a, b) => b.localPosition.y.CompareTo(a.localPosition.y));
        else if (sorting == Sorting.Custom && onCustomSort != null) list.Sort(onCustomSort);
        return list;
    }

    protected virtual void Start() => Reposition();

    protected virtual void LateUpdate()
    {
        if (repositionNow) { repositionNow = false; Reposition(); }
    }

    static Vector2 SizeOf(Transform t)
    {
        UIWidget w = NGUITools.Peek<UIWidget>(t.gameObject);
        return w != null ? w.localSize : Vector2.zero;
    }

    /// <summary>Lays the children out in rows of `columns` cells, each row as tall as its tallest child, with padding.</summary>
    public virtual void Reposition()
    {
        List<Transform> list = GetChildList();
        int cols = columns > 0 ? columns : 1;
        float[] colWidth = new float[cols];
        for (int i = 0; i < list.Count; i++) colWidth[i % cols] = Mathf.Max(colWidth[i % cols], SizeOf(list[i]).x);
        float y = 0f;
        for (int row = 0; row * cols < list.Count; row++)
        {
            float x = 0f, rowHeight = 0f;
            for (int c = 0; c < cols && row * cols + c < list.Count; c++)
            {
                Transform t = list[row * cols + c];
                Vector2 size = SizeOf(t);
                float ty = direction == Direction.Down ? -y - padding.y : y + padding.y;
                t.localPosition = new Vector3(x + padding.x, ty, t.localPosition.z);
                x += colWidth[c] + padding.x * 2f;
                rowHeight = Mathf.Max(rowHeight, size.y);
            }
            y += rowHeight + padding.y * 2f;
        }
        onReposition?.Invoke();
    }
}

/// <summary>
/// Children move only when SortAlphabetically is called, and cullContent is never read. NGUI's
/// UIWrapContent also moves items from one end of the list to the other while the view scrolls, and
/// when culling, it deactivates items outside the clip region.
/// </summary>
public class UIWrapContent : MonoBehaviour
{
    public int itemSize = 100;
    public bool cullContent = true;

    /// <summary>Orders the children by name and places them itemSize apart along the scroll view's axis.</summary>
    public void SortAlphabetically()
    {
        List<Transform> list = new List<Transform>();
        for (int i = 0; i < transform.childCount; i++) list.Add(transform.GetChild(i));
        list.Sort((a, b) => string.CompareOrdinal(a.name, b.name));
        UIScrollView sv = GetComponentInParent<UIScrollView>();
        bool vertical = sv != null && sv.movement == UIScrollView.Movement.Vertical;
        for (int i = 0; i < list.Count; i++)
        {
            list[i].localPosition = vertical ? new Vector3(0f, -i * itemSize, 0f) : new Vector3(i * itemSize, 0f, 0f);
        }
    }
}

public class UIScrollView : MonoBehaviour
{
    public enum Movement { Horizontal, Vertical, Unrestricted, Custom }
    public delegate void OnDragNotification();

    public Movement movement = Movement.Horizontal;
    public Vector2 customMovement = new Vector2(1f, 0f);
    public UIProgressBar horizontalScrollBar;
    public UIProgressBar verticalScrollBar;
    /// <summary>
    /// This stub never invokes these four callbacks. NGUI calls them when a drag starts and ends,
    /// while momentum moves the content and when it stops.
    /// </summary>
    public OnDragNotification onDragStarted;
    public OnDragNotification onDragFinished;
    public OnDragNotification onMomentumMove;
    public OnDragNotification onStoppedMoving;

    public UIPanel panel => GetComponent<UIPanel>();

    public bool canMoveHorizontally => movement == Movement.Horizontal || movement == Movement.Unrestricted || (movement == Movement.Custom && customMovement.x != 0f);
    public bool canMoveVertically => movement == Movement.Vertical || movement == Movement.Unrestricted || (movement == Movement.Custom && customMovement.y != 0f);

    /// <summary>Moves the content by an offset, keeping the panel's clip region over the same area.</summary>
    public void MoveRelative(Vector3 relative)
    {
        transform.localPosition += relative;
        UIPanel p = panel;
        if (p != null) p.clipOffset = new Vector2(p.clipOffset.x - relative.x, p.clipOffset.y - relative.y);
        UpdateScrollbars();
    }

    /// <summary>Bounds of the content widgets in the panel's space.</summary>
    public Bounds bounds
    {
        get
        {
            bool any = false;
            Bounds b = new Bounds();
            foreach (UIWidget w in GetComponentsInChildren<UIWidget>(false))
            {
                foreach (Vector3 c in w.localCorners)
                {
                    Vector3 p = transform.InverseTransformPoint(w.cachedTransform.TransformPoint(c));
                    if (!any) { b = new Bounds(p, Vector3.zero); any = true; }
                    else b.Encapsulate(p);
                }
            }
            return b;
        }
    }

    /// <summary>
    /// The body is empty because bounds is recomputed on every read here. NGUI caches the bounds,
    /// and this call marks that cache stale.
    /// </summary>
    public void InvalidateBounds() { }

    /// <summary>Scrolls back to the start: the content's top-left corner at the clip region's top-left.</summary>
    public void ResetPosition()
    {
        UIPanel p = panel;
        if (p == null) return;
        Bounds b = bounds;
        Vector4 clip = p.baseClipRegion;
        Vector2 off = p.clipOffset;
        float dx = canMoveHorizontally ? (clip.x + off.x - clip.z * 0.5f) - b.min.x : 0f;
        float dy = canMoveVertically ? (clip.y + off.y + clip.w * 0.5f) - b.max.y : 0f;
        if (dx != 0f || dy != 0f) MoveRelative(new Vector3(-dx, -dy, 0f));
    }

    /// <summary>Moves the content back inside the clip region; true if it moved.</summary>
    public bool RestrictWithinBounds(bool instant)
    {
        UIPanel p = panel;
        if (p == null) return false;
        Bounds b = bounds;
        Vector4 clip = p.baseClipRegion;
        Vector2 off = p.clipOffset;
        float minX = clip.x + off.x - clip.z * 0.5f, maxX = clip.x + off.x + clip.z * 0.5f;
        float minY = clip.y + off.y - clip.w * 0.5f, maxY = clip.y + off.y + clip.w * 0.5f;
        float dx = 0f, dy = 0f;
        if (canMoveHorizontally)
        {
            if (b.size.x <= clip.z || b.min.x > minX) dx = minX - b.min.x;
            else if (b.max.x < maxX) dx = maxX - b.max.x;
        }
        if (canMoveVertically)
        {
            if (b.size.y <= clip.w || b.max.y < maxY) dy = maxY - b.max.y;
            else if (b.min.y > minY) dy = minY - b.min.y;
        }
        if (Mathf.Abs(dx) < 0.001f && Mathf.Abs(dy) < 0.001f) return false;
        if (instant) MoveRelative(new Vector3(dx, dy, 0f));
        else SpringPanel.Begin(gameObject, transform.localPosition + new Vector3(dx, dy, 0f), 13f);
        return true;
    }

    public void UpdatePosition() => UpdateScrollbars();

    // The bars show where the content is before they start (and announce their value).
    void Awake() => UpdateScrollbars();

    /// <summary>Sets the scroll bars' values from where the content is (content that fits the view is at its start).</summary>
    public void UpdateScrollbars()
    {
        UIPanel p = panel;
        if (p == null) return;
        Bounds b = bounds;
        Vector4 clip = p.baseClipRegion;
        Vector2 off = p.clipOffset;
        if (verticalScrollBar != null)
        {
            float top = clip.y + off.y + clip.w * 0.5f;
            verticalScrollBar.Set(b.size.y > clip.w ? Mathf.Clamp01((b.max.y - top) / (b.size.y - clip.w)) : 0f, false);
        }
        if (horizontalScrollBar != null)
        {
            float left = clip.x + off.x - clip.z * 0.5f;
            horizontalScrollBar.Set(b.size.x > clip.z ? Mathf.Clamp01((left - b.min.x) / (b.size.x - clip.z)) : 0f, false);
        }
    }
}

public class UIDragScrollView : MonoBehaviour
{
    public UIScrollView scrollView;

    void OnDrag(Vector2 delta)
    {
        UIScrollView sv = scrollView != null ? scrollView : GetComponentInParent<UIScrollView>();
        if (sv == null) return;
        sv.MoveRelative(new Vector3(sv.canMoveHorizontally ? delta.x : 0f, sv.canMoveVertically ? delta.y : 0f, 0f));
    }
}

/// <summary>Moves a panel's content toward a target position a little every frame (spring), then calls onFinished.</summary>
public class SpringPanel : MonoBehaviour
{
    public delegate void OnFinished();

    public static SpringPanel current;
    public Vector3 target = Vector3.zero;
    public float strength = 10f;
    public OnFinished onFinished;
    bool mBegun;

    void Update()
    {
        if (!mBegun) return; // only a Begin sets it moving
        float delta = Time.deltaTime;
        Vector3 before = transform.localPosition;
        Vector3 after = Vector3.Lerp(before, target, Mathf.Clamp01(1f - Mathf.Exp(-strength * delta)));
        if ((after - target).sqrMagnitude < 0.01f) after = target;
        Vector3 moved = after - before;
        UIScrollView sv = NGUITools.Peek<UIScrollView>(gameObject);
        if (sv != null) sv.MoveRelative(moved);
        else transform.localPosition = after;
        if (after != target) return;
        enabled = false;
        if (onFinished == null) return;
        current = this;
        try { onFinished(); }
        finally { current = null; }
    }

    public static SpringPanel Begin(GameObject go, Vector3 pos, float strength)
    {
        SpringPanel sp = go.GetComponent<SpringPanel>();
        if (sp == null) sp = go.AddComponent<SpringPanel>();
        sp.target = pos;
        sp.mBegun = true;
        sp.strength = strength;
        sp.onFinished = null;
        sp.enabled = true;
        return sp;
    }
}

/// <summary>Moves an object toward a target position like SpringPanel.</summary>
public class SpringPosition : MonoBehaviour
{
    public Vector3 target = Vector3.zero;
    public float strength = 10f;

    void Update()
    {
        transform.localPosition = Vector3.Lerp(transform.localPosition, target, Mathf.Clamp01(1f - Mathf.Exp(-strength * Time.deltaTime)));
        if ((transform.localPosition - target).sqrMagnitude < 0.01f) { transform.localPosition = target; enabled = false; }
    }
}

/// <summary>
/// Recentering happens only when Recenter or CenterOn is called. NGUI's version also recenters on
/// its own when enabled and after each drag of the scroll view ends.
/// </summary>
public class UICenterOnChild : MonoBehaviour
{
    public float springStrength = 8f;
    public SpringPanel.OnFinished onFinished;
    public GameObject centeredObject;

    UIScrollView ScrollView => GetComponentInParent<UIScrollView>();

    /// <summary>Springs the scroll view so that the child nearest to the panel's centre is centred.</summary>
    public void Recenter()
    {
        UIScrollView sv = ScrollView;
        if (sv == null || transform.childCount == 0) return;
        Vector3 center = CenterInContent(sv);
        Transform best = null;
        float bestDist = float.MaxValue;
        for (int i = 0; i < transform.childCount; i++)
        {
            Transform t = transform.GetChild(i);
            if (!t.gameObject.activeInHierarchy) continue;
            Vector3 p = sv.transform.InverseTransformPoint(t.position);
            float d = (p - center).sqrMagnitude;
            if (d < bestDist) { bestDist = d; best = t; }
        }
        if (best != null) CenterOn(best);
    }

    static Vector3 CenterInContent(UIScrollView sv)
    {
        UIPanel p = sv.panel;
        if (p == null) return Vector3.zero;
        Vector4 clip = p.baseClipRegion;
        return new Vector3(clip.x + p.clipOffset.x, clip.y + p.clipOffset.y, 0f);
    }

    public void CenterOn(Transform target)
    {
        UIScrollView sv = ScrollView;
        if (target == null) return;
        centeredObject = target.gameObject;
        if (sv == null) { onFinished?.Invoke(); return; }
        Vector3 offset = sv.transform.InverseTransformPoint(target.position) - CenterInContent(sv);
        if (!sv.canMoveHorizontally) offset.x = 0f;
        if (!sv.canMoveVertically) offset.y = 0f;
        offset.z = 0f;
        SpringPanel.Begin(sv.gameObject, sv.transform.localPosition - offset, springStrength).onFinished = onFinished;
    }
}

/// <summary>
/// This stub never moves the object. NGUI's UIAnchor keeps the object at the chosen side of its
/// container or the screen, plus the offsets.
/// </summary>
public class UIAnchor : MonoBehaviour
{
    public enum Side { BottomLeft, Left, TopLeft, Top, TopRight, Right, BottomRight, Bottom, Center }

    public Camera uiCamera;
    public GameObject container;
    public Side side = Side.Center;
    public Vector2 relativeOffset = Vector2.zero;
    public Vector2 pixelOffset = Vector2.zero;
}

/// <summary>
/// Nothing is resized here. NGUI's UIStretch resizes the object to fit its container or the screen.
/// </summary>
public class UIStretch : MonoBehaviour
{
    public GameObject container;
    public Vector2 borderPadding = Vector2.zero;
}

/// <summary>
/// The root's scale is never changed here. NGUI's UIRoot scales itself so that the UI fits the
/// screen, for example to manualHeight under constrained scaling.
/// </summary>
public class UIRoot : MonoBehaviour
{
    public enum Scaling { Flexible, Constrained, ConstrainedOnMobiles }

    public Scaling scalingStyle = Scaling.Flexible;
    public int manualHeight = 720;
}

/// <summary>Sizes its widget to cover the widgets of a target object, with padding.</summary>
public class EnvelopContent : MonoBehaviour
{
    public Transform targetRoot;
    public int padLeft, padRight, padBottom, padTop;

    public void Execute()
    {
        UIWidget self = GetComponent<UIWidget>();
        Transform root = targetRoot != null ? targetRoot : transform;
        if (self == null) return;
        bool any = false;
        Bounds b = new Bounds();
        foreach (UIWidget w in root.GetComponentsInChildren<UIWidget>(false))
        {
            if (w == self) continue;
            foreach (Vector3 c in w.localCorners)
            {
                Vector3 p = transform.InverseTransformPoint(w.cachedTransform.TransformPoint(c));
                if (!any) { b = new Bounds(p, Vector3.zero); any = true; }
                else b.Encapsulate(p);
            }
        }
        if (!any) return;
        self.SetDimensions(Mathf.RoundToInt(b.size.x) + padLeft + padRight, Mathf.RoundToInt(b.size.y) + padBottom + padTop);
    }
}
