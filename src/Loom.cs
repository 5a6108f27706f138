using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Main-scene component that runs actions queued from any thread on the main thread, in its
/// Update.
/// </summary>
public class Loom : MonoBehaviour
{
    private static readonly List<Action> _actions = new List<Action>();

    public static void QueueOnMainThread(Action action)
    {
        lock (_actions)
        {
            _actions.Add(action);
        }
    }

    void Update()
    {
        List<Action> current;
        lock (_actions)
        {
            current = new List<Action>(_actions);
            _actions.Clear();
        }

        foreach (var action in current)
        {
            action();
        }
    }
}
