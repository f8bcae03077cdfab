/*
 * Controls when events reach EventManager. While firing is on, Fire passes each event straight
 * through. After StopFire, events queue in arrival order, and StartFire turns firing back on and
 * drains the queue. ClearDelayed drops queued events without firing them. All state is static and
 * shared by every caller.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using XGame.UI;

public class DelayedEventManager
{
    struct CachedEvent
    {
        public QueuedAPICall.RequestData calldata;
        public string err;
        public List<System.Object> evtData;
    };

    private static LinkedList<CachedEvent> mEventQueue = new LinkedList<CachedEvent>();

    private static bool mbFire = true;

    public static void StopFire()
    {
        mbFire = false;
    }

    public static void ClearDelayed()
    {
        mEventQueue.Clear();
    }

    /// <summary>
    /// Drains the queue front to back whether or not firing is on, removing each event before
    /// dispatching it.
    /// </summary>
    public static void FireDelayed()
    {
        do
        {
            CachedEvent ce;
            if (mEventQueue.Count == 0)
                break;

            ce = mEventQueue.First.Value;
            mEventQueue.RemoveFirst();

            EventManager.Fire(ce.calldata, ce.err, ce.evtData);
        }
        while (true);
    }

    public static void StartFire()
    {
        mbFire = true;
        FireDelayed();
    }

    /// <summary>
    /// The event name becomes the first argument, so Fire("x", 1, 2) sends ["x", 1, 2] with an
    /// empty RequestData and no error.
    /// </summary>
    public static void Fire(string eventName, params System.Object[] data)
    {
        List<System.Object> args = new List<System.Object>();
        args.Add(eventName);
        for (int i = 0; i < data.Length; ++i)
            args.Add(data[i]);
        Fire(new QueuedAPICall.RequestData(), null, args);
    }

    public static void Fire(QueuedAPICall.RequestData calldata, string err, List<System.Object> evtData)
    {
        if (mbFire)
        {
            EventManager.Fire(calldata, err, evtData);
        }
        else
        {
            CachedEvent ce = new CachedEvent();
            ce.calldata = calldata;
            ce.err = err;
            ce.evtData = evtData;

            mEventQueue.AddLast(ce);
        }
    }

 
}
