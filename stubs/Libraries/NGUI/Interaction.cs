// Stand-in for NGUI (Tasharen): UICamera.Notify sends the event message (OnClick, OnPress, ...) to an object like
// SendMessage; UIButton, UIEventTrigger, UIEventListener, UIToggle and UIInput react to those messages and run their
// lists. Nothing is drawn and no screen input is read: the host or a test delivers the events.
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(Camera))]   // NGUI's event camera sits on a Camera (popups under it read its aspect)
public class UICamera : MonoBehaviour
{
    public delegate void VoidDelegate(GameObject go);

    public static UICamera current;
    public static GameObject selectedObject;
    /// <summary>The object under the pointer (the game sets it itself too).</summary>
    public static GameObject mHover;
    public static Ray currentRay;
    public static RaycastHit lastHit;
    public static Vector3 lastWorldPosition;
    /// <summary>Called for every click, with the clicked object.</summary>
    public static VoidDelegate onClick;

    public Camera cachedCamera => GetComponent<Camera>();

    /// <summary>Sends an event message to an active object, as the event system does when the user acts on it.</summary>
    public static void Notify(GameObject go, string funcName, object obj)
    {
        if (go == null || !go.activeInHierarchy) return;
        // NGUI's Notify only sends the message; here an OnClick also marks the object hovered and
        // calls onClick, which NGUI does from its own touch handling.
        if (funcName == "OnClick") { mHover = go; if (onClick != null) onClick(go); }
        if (funcName == "OnSelect" && obj is bool selected) selectedObject = selected ? go : (selectedObject == go ? null : selectedObject);
        go.SendMessage(funcName, obj, SendMessageOptions.DontRequireReceiver);
    }
}

public class UIEventListener : MonoBehaviour
{
    public delegate void VoidDelegate(GameObject go);
    public delegate void BoolDelegate(GameObject go, bool state);
    public delegate void VectorDelegate(GameObject go, Vector2 delta);

    public object parameter;
    public VoidDelegate onClick;
    public VoidDelegate onDragStart;
    public VoidDelegate onDragEnd;
    public BoolDelegate onPress;
    public BoolDelegate onSelect;
    public VectorDelegate onDrag;

    void OnClick() { if (onClick != null) onClick(gameObject); }
    void OnPress(bool isPressed) { if (onPress != null) onPress(gameObject, isPressed); }
    void OnSelect(bool selected) { if (onSelect != null) onSelect(gameObject, selected); }
    void OnDragStart() { if (onDragStart != null) onDragStart(gameObject); }
    void OnDrag(Vector2 delta) { if (onDrag != null) onDrag(gameObject, delta); }
    void OnDragEnd() { if (onDragEnd != null) onDragEnd(gameObject); }

    /// <summary>The object's listener, added if it has none.</summary>
    public static UIEventListener Get(GameObject go)
    {
        UIEventListener l = go.GetComponent<UIEventListener>();
        return l != null ? l : go.AddComponent<UIEventListener>();
    }
}

public class UIEventTrigger : MonoBehaviour
{
    public static UIEventTrigger current;

    public List<EventDelegate> onClick = new List<EventDelegate>();
    public List<EventDelegate> onPress = new List<EventDelegate>();
    public List<EventDelegate> onRelease = new List<EventDelegate>();
    public List<EventDelegate> onDragStart = new List<EventDelegate>();
    public List<EventDelegate> onDrag = new List<EventDelegate>();
    public List<EventDelegate> onDragEnd = new List<EventDelegate>();

    void Run(List<EventDelegate> list)
    {
        if (current != null || !enabled) return;
        current = this;
        try { EventDelegate.Execute(list); }
        finally { current = null; }
    }

    void OnClick() => Run(onClick);
    void OnPress(bool pressed) => Run(pressed ? onPress : onRelease);
    void OnDragStart() => Run(onDragStart);
    void OnDrag(Vector2 delta) => Run(onDrag);
    void OnDragEnd() => Run(onDragEnd);
}

public class UIButtonColor : MonoBehaviour
{
    public enum State { Normal, Hover, Pressed, Disabled }

    public GameObject tweenTarget;
    /// <summary>
    /// Fixed white until set; NGUI's defaultColor is the target widget's own colour read when the
    /// button starts, so here releasing a tinted button turns it white.
    /// </summary>
    public Color defaultColor = Color.white;
    public Color hover = new Color(0.88f, 0.88f, 0.88f, 1f);
    public Color pressed = new Color(0.72f, 0.72f, 0.72f, 1f);
    public Color disabledColor = Color.grey;
    public float duration = 0.2f;
    protected State mState = State.Normal;

    public State state { get => mState; set => SetState(value, false); }

    protected UIWidget targetWidget
    {
        get { GameObject t = tweenTarget != null ? tweenTarget : gameObject; return NGUITools.Peek<UIWidget>(t); }
    }

    /// <summary>
    /// Sets the colour at once whatever instant and duration say; NGUI's button tweens to it over
    /// duration unless instant is true.
    /// </summary>
    public virtual void SetState(State state, bool instant)
    {
        mState = state;
        UIWidget w = targetWidget;
        if (w != null) w.color = ColorFor(state);
    }

    protected Color ColorFor(State s) =>
        s == State.Hover ? hover : s == State.Pressed ? pressed : s == State.Disabled ? disabledColor : defaultColor;

    protected virtual void OnPress(bool isPressed)
    {
        if (mState != State.Disabled) SetState(isPressed ? State.Pressed : State.Normal, false);
    }
}

public class UIButton : UIButtonColor
{
    public static UIButton current;

    public List<EventDelegate> onClick = new List<EventDelegate>();
    public string hoverSprite;
    public string pressedSprite;
    public string disabledSprite;
    /// <summary>When set, state colours are given to every widget under the button (game's own NGUI edit).</summary>
    public bool animateChildrens = true;
    [SerializeField] string mNormalSprite;

    public string normalSprite
    {
        get => mNormalSprite;
        set { mNormalSprite = value; if (mState == State.Normal) ApplySprite(value); }
    }

    /// <summary>Clickable: enabled, and its collider (if any) enabled.</summary>
    public bool isEnabled
    {
        get
        {
            if (!enabled) return false;
            Collider c = NGUITools.Peek<Collider>(gameObject);
            // A button with no collider counts as enabled here; NGUI's isEnabled is false unless a
            // collider (3D or 2D) is present and enabled.
            return c == null || c.enabled;
        }
        set
        {
            Collider c = NGUITools.Peek<Collider>(gameObject);
            if (c != null) c.enabled = value;
            else enabled = value;
            SetState(value ? State.Normal : State.Disabled, false);
        }
    }

    void ApplySprite(string name)
    {
        if (string.IsNullOrEmpty(name)) return;
        GameObject t = tweenTarget != null ? tweenTarget : gameObject;
        UISprite s = NGUITools.Peek<UISprite>(t);
        if (s != null) s.spriteName = name;
    }

    public override void SetState(State state, bool instant)
    {
        mState = state;
        Color c = ColorFor(state);
        if (animateChildrens)
        {
            GameObject t = tweenTarget != null ? tweenTarget : gameObject;
            foreach (UIWidget w in t.GetComponentsInChildren<UIWidget>(true)) w.color = c;
        }
        else if (targetWidget != null) targetWidget.color = c;
        ApplySprite(state == State.Pressed ? pressedSprite : state == State.Disabled ? disabledSprite
            : state == State.Hover ? hoverSprite : mNormalSprite);
    }

    protected virtual void OnClick()
    {
        if (current != null || !isEnabled) return;
        current = this;
        try { EventDelegate.Execute(onClick); }
        finally { current = null; }
    }
}

/// <summary>Scales a button when pressed: no pointer here, so it only exists for the code that looks it up.</summary>
public class UIButtonScale : MonoBehaviour { }

public class UIToggle : MonoBehaviour
{
    static readonly List<UIToggle> list = new List<UIToggle>();
    public static UIToggle current;

    public int group;
    public UIWidget activeSprite;
    public bool optionCanBeNone;
    public List<EventDelegate> onChange = new List<EventDelegate>();
    [SerializeField] bool mIsActive;

    public bool value
    {
        get => mIsActive;
        set => Set(value);
    }

    /// <summary>
    /// Registered from Awake until destroyed, so a disabled toggle is still switched off by its
    /// group; NGUI keeps only enabled toggles in the list.
    /// </summary>
    void Awake() { if (!list.Contains(this)) list.Add(this); }
    void OnDestroy() => list.Remove(this);

    void OnClick()
    {
        if (!enabled) return;
        if (group != 0 && mIsActive && !optionCanBeNone) return;
        value = !mIsActive;
    }

    public void Set(bool state) => Set(state, true);

    public void Set(bool state, bool notify)
    {
        if (mIsActive == state) return;
        if (state && group != 0)
            foreach (UIToggle t in list.ToArray())
                if (t != this && t != null && t.group == group && t.mIsActive) t.Set(false, notify);
        mIsActive = state;
        // Alpha changes at once; NGUI tweens an active toggle's sprite over a short time.
        if (activeSprite != null) activeSprite.alpha = state ? 1f : 0f;
        if (!notify) return;
        UIToggle prev = current;
        current = this;
        try { EventDelegate.Execute(onChange); }
        finally { current = prev; }
    }
}

public class UIInput : MonoBehaviour
{
    public enum InputType { Standard, AutoCorrect, Password }

    public static UIInput current;
    public static UIInput selection;
    /// <summary>The on-screen keyboard opened for the selected input (none here).</summary>
    public static TouchScreenKeyboard mKeyboard;

    public UILabel label;
    public InputType inputType = InputType.Standard;
    public bool hideInput;
    public int characterLimit;
    public List<EventDelegate> onChange = new List<EventDelegate>();
    public List<EventDelegate> onSubmit = new List<EventDelegate>();
    [SerializeField] protected string mValue = "";
    string mDefaultText;
    bool mDefaultRead;

    /// <summary>An input without a label uses the label under it (the one its prefab had).</summary>
    protected virtual void Awake()
    {
        if (label == null) label = GetComponentInChildren<UILabel>();
    }

    void ReadDefault()
    {
        if (mDefaultRead) return;
        mDefaultRead = true;
        if (mDefaultText == null && label != null) mDefaultText = label.text;
    }

    public string defaultText
    {
        get { ReadDefault(); return mDefaultText ?? ""; }
        set { ReadDefault(); mDefaultText = value; UpdateLabel(); }
    }

    public string value
    {
        get => mValue;
        set => Set(value, true);
    }

    public bool isSelected
    {
        get => selection == this;
        set
        {
            if (value == isSelected) return;
            UIInput prev = selection;
            // UICamera.selectedObject is left as it is; NGUI's isSelected works by setting it,
            // which in turn sends OnSelect.
            selection = value ? this : null;
            if (prev != null && prev != this) prev.OnSelect(false);
            OnSelect(value);
        }
    }

    public void Set(string text, bool notify = true)
    {
        ReadDefault();
        text ??= "";
        if (characterLimit > 0 && text.Length > characterLimit) text = text.Substring(0, characterLimit);
        if (text == mValue) { UpdateLabel(); return; }
        mValue = text;
        UpdateLabel();
        if (!notify) return;
        UIInput prev = current;
        current = this;
        try { EventDelegate.Execute(onChange); }
        finally { current = prev; }
    }

    void UpdateLabel()
    {
        if (label == null) return;
        SetEncodingSupport();
        if (string.IsNullOrEmpty(mValue)) label.text = mDefaultText ?? "";
        else label.text = inputType == InputType.Password ? new string('*', mValue.Length) : mValue;
    }

    /// <summary>Runs the submit list, as pressing Return in the field does.</summary>
    public void Submit()
    {
        UIInput prev = current;
        current = this;
        try { EventDelegate.Execute(onSubmit); }
        finally { current = prev; }
    }

    public void RemoveFocus() => isSelected = false;

    // Return pressed in the selected field submits it.
    void Update() { if (isSelected && Input.GetKeyDown(KeyCode.Return)) Submit(); }

    protected virtual void OnSelect(bool isSelected)
    {
        if (isSelected) { ReadDefault(); selection = this; CreateCaret(); }
        else if (selection == this) selection = null;
    }

    /// <summary>The caret is not drawn: nothing to create.</summary>
    protected virtual void CreateCaret() { }

    protected virtual void SetEncodingSupport()
    {
        if (label != null) label.supportEncoding = inputType != InputType.Password;
    }
}
