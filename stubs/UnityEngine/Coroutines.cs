// Stand-in for the Unity engine's coroutines (UnityEngine.Coroutine, YieldInstruction,
// WaitForSeconds, WaitForEndOfFrame, AsyncOperation): routines resume once per
// frame, after game time passes, at the end of the frame, when a nested routine ends, or when a
// WWW or AsyncOperation is done.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour Owner;
        internal IEnumerator Routine;
        internal object Waiting;
        internal float ResumeAt;
        internal int YieldFrame;
        internal int YieldPass;
        internal bool Done;
        internal readonly List<Coroutine> Waiters = new List<Coroutine>();
        internal Coroutine() { }
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float Seconds;
        public WaitForSeconds(float seconds) { Seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }

    /// <summary>A background job (scene load) that is done after the frame it was asked in.</summary>
    public class AsyncOperation : YieldInstruction
    {
        bool _done;
        public bool isDone { get { return _done; } }
        /// <summary>
        /// Progress jumps straight from 0 to 1 here, while Unity reports the values in between
        /// during a load.
        /// </summary>
        public float progress { get { return _done ? 1f : 0f; } }
        internal void Complete() { _done = true; }
    }

    internal static class Coroutines
    {
        internal enum Phase { Update, EndOfFrame }

        static readonly List<Coroutine> _running = new List<Coroutine>();
        static int _pass;
        /// <summary>How long a coroutine waits for a WWW request to finish before it looks again next frame.</summary>
        internal static int WwwWaitMilliseconds = 30000;

        internal static void Clear() { _running.Clear(); }

        internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine)
        {
            if (owner._destroyed || owner._gameObject == null || !Engine.IsLive(owner._gameObject) || !owner._gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + owner.name + "' is inactive!");
                return null;
            }
            Coroutine c = new Coroutine { Owner = owner, Routine = routine };
            _running.Add(c);
            Advance(c);
            return c;
        }

        internal static void Stop(MonoBehaviour owner, Predicate<Coroutine> which)
        {
            foreach (Coroutine c in _running.ToArray())
                if (ReferenceEquals(c.Owner, owner) && !c.Done && which(c)) { c.Done = true; _running.Remove(c); }
        }

        static bool OwnerAlive(Coroutine c)
        {
            return !c.Owner._destroyed && c.Owner._gameObject.activeInHierarchy;
        }

        /// <summary>Runs the routine until it waits for something or ends.</summary>
        static void Advance(Coroutine c)
        {
            for (int steps = 0; ; steps++)
            {
                if (c.Done) return;
                if (!OwnerAlive(c)) { Finish(c); return; }
                bool more;
                try { more = c.Routine.MoveNext(); }
                catch (Exception e) { EngineLoop.LogException(e); Finish(c); return; }
                if (!more) { Finish(c); return; }
                object y = c.Routine.Current;
                c.YieldFrame = Time.frameCount;
                c.YieldPass = _pass;
                c.Waiting = y;
                bool again = steps < 1000;
                if (y is IEnumerator)
                {
                    Coroutine child = Start(c.Owner, (IEnumerator)y);
                    if (child == null || child.Done) { if (again) continue; c.Waiting = null; return; }
                    c.Waiting = child;
                    child.Waiters.Add(c);
                    return;
                }
                Coroutine co = y as Coroutine;
                if (co != null)
                {
                    if (co.Done) { if (again) continue; c.Waiting = null; return; }
                    co.Waiters.Add(c);
                    return;
                }
                WaitForSeconds w = y as WaitForSeconds;
                if (w != null) c.ResumeAt = Time.time + w.Seconds;
                return;
            }
        }

        static void Finish(Coroutine c)
        {
            c.Done = true;
            _running.Remove(c);
            foreach (Coroutine w in c.Waiters.ToArray())
                if (!w.Done && ReferenceEquals(w.Waiting, c)) { w.Waiting = null; Advance(w); }
            c.Waiters.Clear();
        }

        /// <summary>Resumes the coroutines whose wait ends in this phase of the frame.</summary>
        internal static void Run(Phase phase)
        {
            _pass++;
            foreach (Coroutine c in _running.ToArray())
            {
                if (c.Done) continue;
                if (!OwnerAlive(c)) { Finish(c); continue; }
                if (c.YieldPass == _pass) continue;
                if (Ready(c, phase)) Advance(c);
            }
        }

        static bool Ready(Coroutine c, Phase phase)
        {
            object y = c.Waiting;
            if (y is WaitForEndOfFrame) return phase == Phase.EndOfFrame;
            if (phase != Phase.Update || c.YieldFrame >= Time.frameCount) return false;
            if (y == null) return true;
            if (y is WaitForSeconds) return Time.time >= c.ResumeAt;
            Coroutine co = y as Coroutine;
            if (co != null) return co.Done;
            WWW www = y as WWW;
            if (www != null) return www.WaitDone(WwwWaitMilliseconds);
            AsyncOperation op = y as AsyncOperation;
            if (op != null) return op.isDone;
            return true;
        }
    }
}
