// Stand-in for the NGUI library's EventDelegate, written from the game's callers.
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.ExceptionServices;
using UnityEngine;

// A callback, or a target's method called by name (public or not, base classes too) with its parameters.
[Serializable]
public class EventDelegate
{
    public delegate void Callback();

    [Serializable]
    public class Parameter
    {
        public UnityEngine.Object obj;
        public string field;

        // The member of obj named field when it has one, else obj itself.
        public object value
        {
            get
            {
                if (!ReferenceEquals(obj, null) && !string.IsNullOrEmpty(field))
                {
                    const BindingFlags f = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
                    FieldInfo fi = obj.GetType().GetField(field, f);
                    if (fi != null) return fi.GetValue(obj);
                    PropertyInfo pi = obj.GetType().GetProperty(field, f);
                    if (pi != null && pi.GetIndexParameters().Length == 0) return pi.GetValue(obj, null);
                }
                return obj;
            }
        }
    }

    [SerializeField] MonoBehaviour mTarget;
    [SerializeField] string mMethodName;
    public Parameter[] parameters = new Parameter[0];
    [NonSerialized] Callback mCallback;
    [NonSerialized] MethodInfo mMethod;

    public EventDelegate(Callback call)
    {
        mCallback = call;
        mTarget = call.Target as MonoBehaviour;
        mMethodName = call.Method.Name;
    }

    public EventDelegate(MonoBehaviour target, string methodName)
    {
        mTarget = target;
        mMethodName = methodName;
        if (Resolve())
        {
            parameters = new Parameter[mMethod.GetParameters().Length];
            for (int i = 0; i < parameters.Length; i++) parameters[i] = new Parameter();
        }
        else Debug.LogError("EventDelegate: no method " + methodName + " on " + target);
    }

    bool Resolve()
    {
        if (mMethod != null) return true;
        if (ReferenceEquals(mTarget, null) || string.IsNullOrEmpty(mMethodName)) return false;
        for (Type t = mTarget.GetType(); t != null && mMethod == null; t = t.BaseType)
            foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                if (m.Name == mMethodName && !m.IsGenericMethodDefinition) { mMethod = m; break; }
        return mMethod != null;
    }

    public bool Execute()
    {
        if (mCallback != null) { mCallback(); return true; }
        if (mTarget == null || !Resolve()) return false;
        object[] args = new object[mMethod.GetParameters().Length];
        for (int i = 0; i < args.Length && i < parameters.Length; i++)
            if (parameters[i] != null) args[i] = parameters[i].value;
        try { mMethod.Invoke(mTarget, args); }
        catch (TargetInvocationException e) { ExceptionDispatchInfo.Capture(e.InnerException).Throw(); }
        return true;
    }

    /// <summary>
    /// Unlike NGUI, whose Add returns the delegate already in the list for the same callback
    /// instead of adding it twice, this stub adds a new one every time.
    /// </summary>
    public static EventDelegate Add(List<EventDelegate> list, Callback callback)
    {
        EventDelegate d = new EventDelegate(callback);
        list.Add(d);
        return d;
    }

    public static void Add(List<EventDelegate> list, EventDelegate ev) { list.Add(ev); }

    /// <summary>
    /// NGUI's list Execute also removes one-shot delegates after they run; this stub has no
    /// one-shot delegates and keeps every one.
    /// </summary>
    public static void Execute(List<EventDelegate> list)
    {
        if (list == null) return;
        foreach (EventDelegate d in list.ToArray())
            if (d != null) d.Execute();
    }
}
