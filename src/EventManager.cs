using System;
using System.Collections.Generic;
using XGame.UI;

/// <summary>
/// Listeners by event name. An event is a list whose first item is its name and the rest its
/// data, sent with its call data and an error (null when there is none).
/// </summary>
public class EventManager
{
    public delegate void EventHandler(QueuedAPICall.RequestData calldata, string err, List<System.Object> evtData);

    private static Dictionary<string, List<EventHandler>> mListeners = new Dictionary<string, List<EventHandler>>();

    public static void AddListener(string eventName, EventHandler handler)
    {
        List<EventHandler> lst;
        if (!mListeners.TryGetValue(eventName, out lst))
        {
            lst = new List<EventHandler>();
            mListeners.Add(eventName, lst);
        }
        lst.Add(handler);
    }

    public static void RemoveListener(string eventName, EventHandler handler)
    {
        List<EventHandler> lst;
        if (mListeners.TryGetValue(eventName, out lst))
            lst.Remove(handler);
    }

    public static void Fire(string eventName, System.Object[] data)
    {
        List<System.Object> args = new List<System.Object>();
        args.Add(eventName);
        args.AddRange(data);
        Fire(new QueuedAPICall.RequestData(), null, args);
    }

    public static void Fire(QueuedAPICall.RequestData calldata, string err, List<System.Object> evtData)
    {
        List<EventHandler> lst;
        if (!mListeners.TryGetValue(evtData[0] as string, out lst))
            return;
        // A copy, so that a listener may add or remove listeners while the event is fired.
        foreach (EventHandler handler in lst.ToArray())
            handler(calldata, err, evtData);
    }
}
