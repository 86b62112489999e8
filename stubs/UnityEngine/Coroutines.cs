// Part of the stand-in for the Unity engine.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    // Runs coroutines as Unity does: to the first yield at once, then resumed by the frame loop.
    internal static class Coroutines
    {
        static readonly List<Coroutine> active = new List<Coroutine>();

        internal static void Clear() { foreach (Coroutine c in active) c.finished = true; active.Clear(); }

        internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            if (owner.isDestroyed || !owner.gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
                return null;
            }
            var c = new Coroutine(owner, routine, methodName);
            active.Add(c);
            Advance(c);
            return c;
        }

        // Runs the coroutine until it waits on something or ends.
        static void Advance(Coroutine c)
        {
            if (c.running) return;
            c.running = true;
            try
            {
                while (!c.finished)
                {
                    IEnumerator top = c.stack.Peek();
                    bool moved;
                    try { moved = top.MoveNext(); }
                    catch (Exception e)
                    {
                        Debug.LogException(e);
                        Finish(c);
                        return;
                    }
                    if (c.finished) return;
                    if (!moved)
                    {
                        c.stack.Pop();
                        if (c.stack.Count == 0) { Finish(c); return; }
                        continue;
                    }
                    if (SetWait(c, top.Current)) return;
                }
            }
            finally { c.running = false; }
        }

        // Returns true when the coroutine must wait; false to continue at once.
        static bool SetWait(Coroutine c, object y)
        {
            c.waitFrame = Time.frameCount;
            c.operation = null;
            if (y == null) { c.wait = Coroutine.Wait.NextFrame; return true; }
            var seconds = y as WaitForSeconds;
            if (seconds != null) { c.wait = Coroutine.Wait.Seconds; c.resumeTime = Time.time + seconds.seconds; return true; }
            if (y is WaitForEndOfFrame) { c.wait = Coroutine.Wait.EndOfFrame; return true; }
            if (y is WaitForFixedUpdate) { c.wait = Coroutine.Wait.FixedUpdate; return true; }
            var inner = y as Coroutine;
            if (inner != null)
            {
                if (inner.finished) return false;
                c.wait = Coroutine.Wait.Coroutine;
                inner.waiters.Add(c);
                return true;
            }
            var op = y as AsyncOperation;
            if (op != null) { c.wait = Coroutine.Wait.AsyncOperation; c.operation = op; return true; }
            // Nested enumerators (CustomYieldInstruction, and so the later WWW, are ones) run inside this coroutine.
            var nested = y as IEnumerator;
            if (nested != null) { c.stack.Push(nested); return false; }
            c.wait = Coroutine.Wait.NextFrame;
            return true;
        }

        static void Finish(Coroutine c)
        {
            c.finished = true;
            active.Remove(c);
            Coroutine[] waiters = c.waiters.ToArray();
            c.waiters.Clear();
            foreach (Coroutine w in waiters)
                if (!w.finished && w.wait == Coroutine.Wait.Coroutine) { w.wait = Coroutine.Wait.None; Advance(w); }
        }

        internal static void Stop(Coroutine c)
        {
            if (c.finished) return;
            c.finished = true;
            active.Remove(c);
        }

        internal static void StopAll(MonoBehaviour owner)
        {
            foreach (Coroutine c in active.ToArray()) if (c.owner == (object)owner) Stop(c);
        }

        internal static void StopByRoutine(MonoBehaviour owner, IEnumerator routine)
        {
            foreach (Coroutine c in active.ToArray()) if (c.owner == (object)owner && c.routine == routine) Stop(c);
        }

        internal static void StopByName(MonoBehaviour owner, string methodName)
        {
            foreach (Coroutine c in active.ToArray()) if (c.owner == (object)owner && c.methodName == methodName) Stop(c);
        }

        // Frame phases: after Update (null, seconds, async operations), after FixedUpdate, at end of frame.
        internal static void ResumeAfterUpdate()
        {
            int frame = Time.frameCount;
            foreach (Coroutine c in active.ToArray())
            {
                if (c.finished || c.running) continue;
                bool ready;
                switch (c.wait)
                {
                    case Coroutine.Wait.NextFrame: ready = frame > c.waitFrame; break;
                    case Coroutine.Wait.Seconds: ready = frame > c.waitFrame && Time.time >= c.resumeTime; break;
                    case Coroutine.Wait.AsyncOperation: ready = c.operation.isDone; break;
                    default: ready = false; break;
                }
                if (ready) { c.wait = Coroutine.Wait.None; Advance(c); }
            }
        }

        internal static void ResumeAfterFixedUpdate()
        {
            foreach (Coroutine c in active.ToArray())
                if (!c.finished && !c.running && c.wait == Coroutine.Wait.FixedUpdate) { c.wait = Coroutine.Wait.None; Advance(c); }
        }

        internal static void ResumeAtEndOfFrame()
        {
            foreach (Coroutine c in active.ToArray())
                if (!c.finished && !c.running && c.wait == Coroutine.Wait.EndOfFrame) { c.wait = Coroutine.Wait.None; Advance(c); }
        }
    }
}
