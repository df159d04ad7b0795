/*
 * Static, process-wide event bus mapping names to listener lists; Trigger calls a name's listeners
 * in the order they were added, passing the given data, and does nothing for a name with no list.
 */
using System;
using System.Collections.Generic;

public class EventManager
{
    private static Dictionary<string, List<Action<object>>> records = new Dictionary<string, List<Action<object>>>();
    public static void AddListener(string eventName, Action<object> feedback)
    {
        if (!records.ContainsKey(eventName))
        {
            records.Add(eventName, new List<Action<object>>());
        }
        // The same delegate added twice is called twice, and each RemoveListener call drops one
        // instance.
        records[eventName].Add(feedback);
    }
    public static void RemoveListener(string eventName, Action<object> feedback)
    {
        if (records.ContainsKey(eventName))
        {
            records[eventName].Remove(feedback);
        }
    }
    public static void ClearListeners(string eventName)
    {
        records.Remove(eventName);
    }
    public static void ClearListeners()
    {
        // Drops every name's listeners at once by swapping in a new dictionary.
        records = new Dictionary<string, List<Action<object>>>();
    }
    public static void Trigger(string eventName, object data = null)
    {
        if (records.ContainsKey(eventName))
        {
            List<Action<object>> feedbacks = records[eventName];
            for (int i = 0; i < feedbacks.Count; i++)
            {
                feedbacks[i](data);
            }
        }
    }
}
