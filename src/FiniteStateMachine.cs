using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

/// <summary>
/// A MonoBehaviour run as a state machine whose states are the values of T. The subclass handles
/// a state by method name: setting currentState runs &lt;Old&gt;_End, then &lt;New&gt;_Start, and
/// &lt;State&gt;_Update runs each frame. Handlers may be private; a state without a handler is
/// fine.
/// </summary>
public class FiniteStateMachine<T> : MonoBehaviour
{
    private T _currentState;
    private bool _hasState = false;

    /// <summary>
    /// Handlers found so far, by method name; null when the subclass has none of that name.
    /// </summary>
    private Dictionary<string, Action> _handlers = new Dictionary<string, Action>();

    /// <summary>
    /// The new state is stored before its _Start runs, so a _Start that sets the state again ends
    /// the state it entered and the later assignment wins. Setting the state it already has runs
    /// _End and _Start again.
    /// </summary>
    public T currentState
    {
        get { return _currentState; }
        set
        {
            if (_hasState)
            {
                Run(_currentState + "_End");
            }
            _currentState = value;
            _hasState = true;
            Run(value + "_Start");
        }
    }

    protected virtual void Start()
    {
    }

    void Update()
    {
        if (_hasState)
        {
            Run(_currentState + "_Update");
        }
    }

    private void Run(string handlerName)
    {
        Action handler;
        if (!_handlers.TryGetValue(handlerName, out handler))
        {
            handler = FindHandler(handlerName);
            _handlers[handlerName] = handler;
        }
        if (handler != null)
        {
            handler();
        }
    }

    /// <summary>
    /// Looks from the subclass down to this class, so private handlers of any level are found.
    /// Only methods with no parameters count as handlers.
    /// </summary>
    private Action FindHandler(string handlerName)
    {
        for (Type type = GetType(); type != null && type != typeof(FiniteStateMachine<T>); type = type.BaseType)
        {
            MethodInfo method = type.GetMethod(handlerName,
                BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly,
                null, Type.EmptyTypes, null);
            if (method != null && method.ReturnType == typeof(void))
            {
                return (Action)Delegate.CreateDelegate(typeof(Action), this, method);
            }
        }
        return null;
    }
}
