// Stand-in for NGUI (Tasharen): EventDelegate calls a delegate, or a method named on a target found by reflection
// with its parameters; the static helpers keep and run lists of them. BetterList is a plain growable list.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

public class EventDelegate
{
    public delegate void Callback();

    public class Parameter
    {
        public UnityEngine.Object obj;      // a parameter bound to a member of an object (what the inspector wires): read at each call
        public string field;
        object mValue;
        public object value
        {
            get => obj != null && @field != null ? (obj.GetType().GetProperty(@field)?.GetValue(obj) ?? obj.GetType().GetField(@field)?.GetValue(obj)) : mValue;
            set => mValue = value;
        }
        public Parameter() { }
        public Parameter(object value) { this.value = value; }
        public Parameter(UnityEngine.Object obj, string field) { this.obj = obj; this.field = field; }
    }

    MonoBehaviour mTarget;
    string mMethodName;
    Callback mCallback;
    MethodInfo mMethod;
    Parameter[] mParameters;
    public bool oneShot;

    public EventDelegate() { }
    public EventDelegate(Callback call) { Set(call); }
    public EventDelegate(MonoBehaviour target, string methodName) { Set(target, methodName); }

    public MonoBehaviour target
    {
        get => mTarget;
        set { mTarget = value; mCallback = null; mMethod = null; mParameters = null; }
    }

    public string methodName
    {
        get => mMethodName;
        set { mMethodName = value; mCallback = null; mMethod = null; mParameters = null; }
    }

    /// <summary>One entry per parameter of the named method, to be filled in by the caller before it runs.</summary>
    public Parameter[] parameters
    {
        get { if (mParameters == null) Resolve(); return mParameters ?? Array.Empty<Parameter>(); }
    }

    public bool isValid => mCallback != null || (mTarget != null && !string.IsNullOrEmpty(mMethodName));

    public void Set(Callback call)
    {
        mCallback = call;
        mTarget = call?.Target as MonoBehaviour;
        mMethodName = call?.Method.Name;
        mMethod = null;
        mParameters = Array.Empty<Parameter>();
    }

    public void Set(MonoBehaviour target, string methodName)
    {
        mCallback = null;
        mTarget = target;
        mMethodName = methodName;
        mMethod = null;
        mParameters = null;
    }

    void Resolve()
    {
        if (mCallback != null || mTarget == null || string.IsNullOrEmpty(mMethodName)) return;
        for (Type t = mTarget.GetType(); t != null && mMethod == null; t = t.BaseType)
            foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public |
                                                  BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                if (m.Name == mMethodName) { mMethod = m; break; }
        if (mMethod == null) { Debug.LogError("EventDelegate: no method " + mMethodName + " on " + mTarget.GetType()); return; }
        ParameterInfo[] infos = mMethod.GetParameters();
        if (mParameters == null || mParameters.Length != infos.Length)
        {
            mParameters = new Parameter[infos.Length];
            for (int i = 0; i < infos.Length; i++) mParameters[i] = new Parameter();
        }
    }

    public bool Execute()
    {
        if (mCallback != null) { mCallback(); return true; }
        if (mTarget == null || string.IsNullOrEmpty(mMethodName)) return false;
        Resolve();
        if (mMethod == null) return false;
        ParameterInfo[] infos = mMethod.GetParameters();
        object[] args = new object[infos.Length];
        for (int i = 0; i < infos.Length; i++)
        {
            object v = i < mParameters.Length && mParameters[i] != null ? mParameters[i].value : null;
            Type pt = infos[i].ParameterType;
            if (v == null) v = pt.IsValueType ? Activator.CreateInstance(pt) : null;
            else if (!pt.IsInstanceOfType(v) && v is IConvertible) v = Convert.ChangeType(v, pt);
            args[i] = v;
        }
        try { mMethod.Invoke(mMethod.IsStatic ? null : mTarget, args); }
        catch (TargetInvocationException e) { System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException).Throw(); }
        return true;
    }

    public override bool Equals(object obj)
    {
        if (obj == null) return !isValid;
        if (obj is Callback cb) return mCallback != null ? mCallback.Equals(cb) : (mTarget == (cb.Target as MonoBehaviour) && mMethodName == cb.Method.Name);
        if (obj is EventDelegate ed)
            return ReferenceEquals(this, ed) || (mCallback != null ? mCallback.Equals(ed.mCallback)
                : ed.mCallback == null && mTarget == ed.mTarget && mMethodName == ed.mMethodName);
        return false;
    }

    /// <summary>
    /// Hashes by method name; NGUI gives every EventDelegate the same hash code.
    /// </summary>
    public override int GetHashCode() => mMethodName?.GetHashCode() ?? 0;

    public override string ToString() => mTarget != null ? mTarget.GetType().Name + "/" + mMethodName : mMethodName;

    // ---- lists ----

    static EventDelegate mRunning;

    public static void Execute(List<EventDelegate> list)
    {
        if (list == null) return;
        foreach (EventDelegate del in list.ToArray())
        {
            if (del == null || !list.Contains(del)) continue;
            EventDelegate outer = mRunning;
            mRunning = del;
            // An exception from a delegate leaves this loop, so the rest of the list is not run;
            // NGUI's Execute catches it, logs it and goes on to the next delegate.
            try { del.Execute(); }
            finally { mRunning = outer; }
            if (del.oneShot) list.Remove(del);
        }
    }

    /// <summary>Removes from the list the delegate that is running now (a handler removing itself).</summary>
    public static bool Remove(List<EventDelegate> list) => list != null && mRunning != null && list.Remove(mRunning);

    public static bool IsValid(List<EventDelegate> list)
    {
        if (list == null) return false;
        foreach (EventDelegate del in list) if (del != null && del.isValid) return true;
        return false;
    }

    public static EventDelegate Add(List<EventDelegate> list, Callback callback) => Add(list, callback, false);

    public static EventDelegate Add(List<EventDelegate> list, Callback callback, bool oneShot)
    {
        // Returns null without a word; NGUI logs a warning when asked to add to a null list.
        if (list == null) return null;
        foreach (EventDelegate d in list) if (d != null && d.Equals(callback)) return d;
        EventDelegate del = new EventDelegate(callback) { oneShot = oneShot };
        list.Add(del);
        return del;
    }

    public static void Add(List<EventDelegate> list, EventDelegate ev) => Add(list, ev, ev != null && ev.oneShot);

    public static void Add(List<EventDelegate> list, EventDelegate ev, bool oneShot)
    {
        if (list == null || ev == null) return;
        if (list.Contains(ev)) return;
        // The instance passed in is added and its oneShot changed; NGUI's Add puts a copy, with
        // its own oneShot and parameters, into the list.
        ev.oneShot = oneShot;
        list.Add(ev);
    }

    public static bool Remove(List<EventDelegate> list, Callback callback)
    {
        if (list == null) return false;
        int i = list.FindIndex(d => d != null && d.Equals(callback));
        if (i < 0) return false;
        list.RemoveAt(i);
        return true;
    }

    /// <summary>Removes the entry at an index of the list.</summary>
    public static bool Remove(List<EventDelegate> list, int index)
    {
        if (list == null || index < 0 || index >= list.Count) return false;
        list.RemoveAt(index);
        return true;
    }

    public static bool Remove(List<EventDelegate> list, EventDelegate ev)
    {
        if (list == null) return false;
        int i = list.FindIndex(d => d != null && d.Equals(ev));
        if (i < 0) return false;
        list.RemoveAt(i);
        return true;
    }
}

public class BetterList<T> : IEnumerable<T>
{
    /// <summary>
    /// Starts as an empty array; NGUI's BetterList has a null buffer until the first Add.
    /// </summary>
    public T[] buffer = new T[0];
    public int size;

    public T this[int i] { get => buffer[i]; set => buffer[i] = value; }

    void Grow()
    {
        if (size < buffer.Length) return;
        Array.Resize(ref buffer, Math.Max(8, buffer.Length * 2));
    }

    public void Add(T item) { Grow(); buffer[size++] = item; }

    public void Insert(int index, T item)
    {
        if (index < 0 || index >= size) { Add(item); return; }
        Grow();
        Array.Copy(buffer, index, buffer, index + 1, size - index);
        buffer[index] = item;
        size++;
    }

    public bool Remove(T item)
    {
        int i = Array.IndexOf(buffer, item, 0, size);
        if (i < 0) return false;
        size--;
        Array.Copy(buffer, i + 1, buffer, i, size - i);
        buffer[size] = default;
        return true;
    }

    /// <summary>
    /// Drops the buffer as well; NGUI's Clear only sets size to 0 and keeps the buffer for reuse.
    /// </summary>
    public void Clear() { size = 0; buffer = new T[0]; }

    public IEnumerator<T> GetEnumerator() { for (int i = 0; i < size; i++) yield return buffer[i]; }
    System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => GetEnumerator();
}
