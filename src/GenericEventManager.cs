using System.Collections.Generic;
using UnityEngine.Events;

/// <summary>
/// Named game events without arguments. Listeners register in OnEnable and leave in OnDisable.
/// The events live in a static table, so no object in the scene is needed and they keep working
/// across scene loads.
/// </summary>
public static class GenericEventManager
{
    static Dictionary<string, UnityAction> eventDictionary = new Dictionary<string, UnityAction>();

    public static void StartListening(string eventName, UnityAction listener)
    {
        UnityAction thisEvent;
        if (eventDictionary.TryGetValue(eventName, out thisEvent))
        {
            eventDictionary[eventName] = thisEvent + listener;
        }
        else
        {
            eventDictionary.Add(eventName, listener);
        }
    }

    public static void StopListening(string eventName, UnityAction listener)
    {
        UnityAction thisEvent;
        if (eventDictionary.TryGetValue(eventName, out thisEvent))
        {
            eventDictionary[eventName] = thisEvent - listener;
        }
    }

    /// <summary>
    /// Calls every listener of that name; an event nobody listens for does nothing.
    /// </summary>
    public static void TriggerEvent(string eventName)
    {
        UnityAction thisEvent;
        if (eventDictionary.TryGetValue(eventName, out thisEvent) && thisEvent != null)
        {
            thisEvent.Invoke();
        }
    }
}
