// Stand-in for the LUT toolkit: shared signals, the scene singleton and the inspector attribute the scripts use.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace LUT;

public static class Signals
{
    static readonly Dictionary<Type, object> all = new();

    public static T Get<T>() where T : new() => (T)(all.TryGetValue(typeof(T), out var s) ? s : all[typeof(T)] = new T());
}

public class ASignal
{
    Action listeners;
    public void AddListener(Action listener) => listeners += listener;
    public void RemoveListener(Action listener) => listeners -= listener;
    public void Dispatch() => listeners?.Invoke();
}

public class ASignal<T>
{
    Action<T> listeners;
    public void AddListener(Action<T> listener) => listeners += listener;
    public void RemoveListener(Action<T> listener) => listeners -= listener;
    public void Dispatch(T value) => listeners?.Invoke(value);
}

/// <summary>Instance is the T that woke last, so the loaded scene's one.</summary>
public class Singleton<T> : MonoBehaviour where T : MonoBehaviour
{
    public static T Instance { get; private set; }

    void Awake() => Instance = this as T;
}

/// <summary>Shows a field read-only in Unity's inspector; nothing to do here.</summary>
[AttributeUsage(AttributeTargets.Field)]
public class InspectorReadOnlyAttribute : Attribute { }
