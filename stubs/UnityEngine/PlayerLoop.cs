// Stand-in for the Unity engine's player loop, which the host drives: one call to RunFrame runs
// one frame of simulated time (Start, Update, then coroutines resumed by what they yielded).
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class YieldInstruction
    {
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour mOwner;
        internal IEnumerator mRoutine;
        internal bool mDone;
        internal object mWait;
        internal float mResumeAt;
        internal int mFrame;
        internal bool mAtEndOfFrame;
    }

    public sealed class WaitForEndOfFrame : YieldInstruction
    {
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal float mSeconds;

        public WaitForSeconds(float seconds)
        {
            mSeconds = seconds;
        }
    }

    public static class Time
    {
        /// <summary>
        /// A fixed step that the host can change, unlike Unity, where deltaTime is the measured
        /// length of the last frame.
        /// </summary>
        public static float deltaTime = 1f / 30f;
        public static float time;
        public static int frameCount;
    }

    public static class PlayerLoop
    {
        private static readonly List<Coroutine> sRunning = new List<Coroutine>();
        private static bool sEndOfFrame;

        public static void RunFrame()
        {
            Time.frameCount++;
            Time.time += Time.deltaTime;
            sEndOfFrame = false;
            foreach (GameObject go in GameObject.sScene.ToArray())
            {
                foreach (Behaviour b in go.Behaviours(false))
                {
                    if (!b.isActiveAndEnabled)
                        continue;
                    Guard(delegate
                    {
                        if (!b.mStarted)
                        {
                            b.mStarted = true;
                            b.Invoke("Start");
                        }
                        // Only Start and Update run in this frame loop, unlike Unity, which also
                        // calls FixedUpdate and LateUpdate.
                        b.Invoke("Update");
                    });
                }
            }
            Resume();
            sEndOfFrame = true;
            Resume();
            sEndOfFrame = false;
        }

        // Runs frames until done() holds, at most maxFrames; answers whether it held.
        public static bool RunUntil(Func<bool> done, int maxFrames)
        {
            for (int i = 0; i < maxFrames && !done(); i++)
                RunFrame();
            return done();
        }

        internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine)
        {
            Coroutine c = new Coroutine();
            c.mOwner = owner;
            c.mRoutine = routine;
            Step(c);
            if (!c.mDone)
                sRunning.Add(c);
            return c;
        }

        internal static void Stop(MonoBehaviour owner)
        {
            foreach (Coroutine c in sRunning)
                if (c.mOwner == owner)
                    c.mDone = true;
        }

        private static void Resume()
        {
            foreach (Coroutine c in sRunning.ToArray())
            {
                if (c.mDone)
                    continue;
                if (!c.mOwner.gameObject || !c.mOwner.gameObject.activeInHierarchy)
                    c.mDone = true;
                else if (Ready(c))
                    Step(c);
            }
            sRunning.RemoveAll(c => c.mDone);
        }

        private static bool Ready(Coroutine c)
        {
            object w = c.mWait;
            if (w is WaitForEndOfFrame)
                return sEndOfFrame && !(c.mAtEndOfFrame && c.mFrame == Time.frameCount);
            if (sEndOfFrame)
                return false;
            if (w is WaitForSeconds)
                return Time.time >= c.mResumeAt;
            if (w is WWW)
                return ((WWW)w).isDone;
            if (w is Coroutine)
                return ((Coroutine)w).mDone;
            return c.mFrame < Time.frameCount;
        }

        private static void Step(Coroutine c)
        {
            bool more = false;
            Guard(delegate { more = c.mRoutine.MoveNext(); });
            if (!more)
            {
                c.mDone = true;
                // A coroutine that waits for this one goes on at once, as in Unity.
                foreach (Coroutine waiting in sRunning.ToArray())
                    if (waiting.mWait == c && !waiting.mDone)
                        Step(waiting);
                return;
            }
            c.mWait = c.mRoutine.Current;
            c.mFrame = Time.frameCount;
            c.mAtEndOfFrame = sEndOfFrame;
            if (c.mWait is WaitForSeconds)
                c.mResumeAt = Time.time + ((WaitForSeconds)c.mWait).mSeconds;
            else if (c.mWait is IEnumerator)
                c.mWait = Start(c.mOwner, (IEnumerator)c.mWait);
        }

        // An exception in a script is logged, and the loop goes on, as in Unity.
        private static void Guard(Action action)
        {
            try
            {
                action();
            }
            catch (Exception ex)
            {
                Debug.LogError(ex);
            }
        }
    }
}
