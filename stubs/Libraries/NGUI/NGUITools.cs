// Stand-in for NGUI (Tasharen): NGUITools helpers over the engine's objects (children, activation, destroy, depth,
// cameras), NGUIText measuring on a fixed character grid, UIAtlas/UIFont holding sprite data, UITooltip and
// UI2DSpriteAnimation holding their state.
using System.Collections.Generic;
using System.Text.RegularExpressions;
using UnityEngine;

public static class NGUITools
{
    /// <summary>The object's component of a type if it has one (never adds one, unlike GetComponent on scene objects).</summary>
    internal static T Peek<T>(GameObject go) where T : class
    {
        if (go == null) return null;
        T[] all = go.GetComponents<T>();
        return all.Length > 0 ? all[0] : null;
    }

    /// <summary>A new empty child object, on the parent's layer.</summary>
    public static GameObject AddChild(GameObject parent)
    {
        GameObject go = new GameObject("GameObject");
        if (parent != null)
        {
            go.transform.SetParent(parent.transform, false);
            go.layer = parent.layer;
        }
        return go;
    }

    /// <summary>A copy of the prefab under the parent, at the parent's origin, unit scale, on the parent's layer.</summary>
    public static GameObject AddChild(this GameObject parent, GameObject prefab) => AddChild(parent, prefab, false);

    public static GameObject AddChild(Transform parent, GameObject prefab) => AddChild(parent != null ? parent.gameObject : null, prefab, false);

    /// <summary>Like AddChild but the copy keeps the prefab's own scale (game's NGUI edit).</summary>
    public static GameObject AddChildPreserveScale(GameObject parent, GameObject prefab) => AddChild(parent, prefab, true);

    static GameObject AddChild(GameObject parent, GameObject prefab, bool keepScale)
    {
        if (prefab == null) return AddChild(parent);
        GameObject go = Object.Instantiate(prefab);
        go.name = prefab.name;
        if (parent != null)
        {
            Transform t = go.transform;
            t.SetParent(parent.transform, false);
            t.localPosition = Vector3.zero;
            t.localRotation = Quaternion.identity;
            t.localScale = keepScale ? prefab.transform.localScale : Vector3.one;
            go.layer = parent.layer;
        }
        return go;
    }

    public static void SetActive(GameObject go, bool on) => SetActive(go, on, true);

    public static void SetActive(GameObject go, bool on, bool compatibilityMode)
    {
        if (go != null) go.SetActive(on);
    }

    public static bool GetActive(Behaviour mb) => mb != null && mb.enabled && mb.gameObject.activeInHierarchy;

    public static bool GetActive(GameObject go) => go != null && go.activeInHierarchy;

    public static void Destroy(Object obj)
    {
        if (obj == null) return;
        if (obj is Transform t) obj = t.gameObject;   // a transform given (GetChild): its object leaves the parent and goes
        if (obj is GameObject go) go.transform.SetParent(null, true);
        Object.Destroy(obj);
    }

    /// <summary>Destroys every child of the transform (they leave it at once).</summary>
    public static void DestroyChildren(Transform t)
    {
        if (t == null) return;
        while (t.childCount > 0)
        {
            GameObject child = t.GetChild(t.childCount - 1).gameObject;
            child.transform.SetParent(null, true);
            Object.Destroy(child);
        }
    }

    public static T FindInParents<T>(GameObject go) where T : Component => go != null ? go.GetComponentInParent<T>() : null;

    public static T FindInParents<T>(Transform t) where T : Component => t != null ? t.GetComponentInParent<T>() : null;

    /// <summary>The camera that shows a layer: an NGUI camera on that layer, else any camera on it, else the first camera.</summary>
    public static Camera FindCameraForLayer(int layer)
    {
        Camera first = null;
        foreach (UICamera uic in Object.FindObjectsOfType<UICamera>())
        {
            Camera c = uic.cachedCamera;
            if (c == null) continue;
            if (uic.gameObject.layer == layer) return c;
            if (first == null) first = c;
        }
        foreach (Camera c in Object.FindObjectsOfType<Camera>())
        {
            if (c.gameObject.layer == layer) return c;
            if (first == null) first = c;
        }
        return first;
    }

    /// <summary>Adds to the depth of every widget and panel under the object; returns 1 if widgets changed, 2 if panels.</summary>
    public static int AdjustDepth(GameObject go, int adjustment)
    {
        if (go == null) return 0;
        UIPanel[] panels = go.GetComponentsInChildren<UIPanel>(true);
        foreach (UIPanel p in panels) p.depth += adjustment;
        if (panels.Length > 0) return 2;
        foreach (UIWidget w in go.GetComponentsInChildren<UIWidget>(true)) w.depth += adjustment;
        return 1;
    }

    public static void MarkParentAsChanged(GameObject go)
    {
        if (go == null) return;
        foreach (UIWidget w in go.GetComponentsInChildren<UIWidget>()) w.MarkAsChanged();
    }

    /// <summary>Nothing is drawn: brings the panels under the object up to date.</summary>
    public static void ImmediatelyCreateDrawCalls(GameObject go)
    {
        if (go == null) return;
        foreach (UIPanel p in go.GetComponentsInChildren<UIPanel>()) p.Refresh();
    }
}

/// <summary>Text measuring on a fixed grid: each character half the font size wide, each line the font size high.</summary>
public static class NGUIText
{
    public static int fontSize = 16;
    public static int rectWidth = 1000000;

    public static float CharWidth => Mathf.Max(1f, fontSize * 0.5f);
    public static float LineHeight => Mathf.Max(1f, fontSize);

    public static string StripSymbols(string text) => text == null ? "" : Regex.Replace(text, @"\[(?:[0-9A-Fa-f]{6}|[0-9A-Fa-f]{8}|-|/?[bius]|/?sub|/?sup|/?url(?:=[^\]]*)?|c|/c)\]", "");

    public static Vector2 CalculatePrintedSize(string text)
    {
        if (string.IsNullOrEmpty(text)) return Vector2.zero;
        int perLine = Mathf.Max(1, Mathf.FloorToInt(rectWidth / CharWidth));
        int lines = 0, widest = 0;
        foreach (string line in text.Replace("\\n", "\n").Split('\n'))
        {
            int n = line.Length;
            lines += Mathf.Max(1, (n + perLine - 1) / perLine);
            widest = Mathf.Max(widest, Mathf.Min(n, perLine));
        }
        return new Vector2(widest * CharWidth, lines * LineHeight);
    }
}

public class UIAtlas : MonoBehaviour
{
    public Texture texture;
    public List<UISpriteData> spriteList = new List<UISpriteData>();

    /// <summary>The named sprite's data, or null when the atlas holds no such sprite.</summary>
    public UISpriteData GetSprite(string name)
    {
        if (string.IsNullOrEmpty(name)) return null;
        foreach (UISpriteData s in spriteList) if (s != null && s.name == name) return s;
        return null;
    }

    public BetterList<string> GetListOfSprites()
    {
        BetterList<string> list = new BetterList<string>();
        foreach (UISpriteData s in spriteList) if (s != null) list.Add(s.name);
        return list;
    }
}

public class UIFont : MonoBehaviour
{
    public UIFont replacement;
}

/// <summary>Holds a floating hint: its text, the object it points at and whether it shows.</summary>
public class UITooltip : MonoBehaviour
{
    public UILabel text;
    public GameObject target;
    bool mVisible;

    public bool isVisible => mVisible;

    public void Show(string tooltipText, bool visible = true, GameObject anchor = null, bool allowed = true)
    {
        UILabel label = text != null ? text : GetComponentInChildren<UILabel>();
        if (label != null) label.text = tooltipText;
        target = anchor;
        mVisible = visible && allowed && !string.IsNullOrEmpty(tooltipText);
        gameObject.SetActive(mVisible);
    }

    public void Hide()
    {
        mVisible = false;
        target = null;
        gameObject.SetActive(false);
    }
}

/// <summary>Shows the frames of a sprite animation one after another on the object's UI2DSprite.</summary>
public class UI2DSpriteAnimation : MonoBehaviour
{
    public int framerate = 20;
    public bool ignoreTimeScale = true;
    public bool loop = true;
    public Sprite[] frames;
    int mIndex;
    float mUpdate;
    bool mPlaying;

    public void Play()
    {
        if (frames == null || frames.Length == 0) return;
        mPlaying = true;
        mIndex = 0;
        mUpdate = 0f;
        UpdateSprite();
    }

    void Update()
    {
        if (!mPlaying || framerate <= 0 || frames == null || frames.Length == 0) return;
        mUpdate += ignoreTimeScale ? Time.unscaledDeltaTime : Time.deltaTime;
        float step = 1f / framerate;
        while (mUpdate >= step && mPlaying)
        {
            mUpdate -= step;
            if (++mIndex >= frames.Length)
            {
                if (loop) mIndex = 0;
                else { mIndex = frames.Length - 1; mPlaying = false; }
            }
            UpdateSprite();
        }
    }

    void UpdateSprite()
    {
        UI2DSprite s = GetComponent<UI2DSprite>();
        if (s != null) s.sprite2D = frames[mIndex];
    }
}
