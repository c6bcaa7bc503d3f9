// Stand-in for the Unity engine (UnityEngine): coroutines and yield instructions (Coroutine, WaitForSeconds, WaitForEndOfFrame, CustomYieldInstruction). Plain, no rendering.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public abstract class YieldInstruction { }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current => null;
        public bool MoveNext() => keepWaiting;
        public virtual void Reset() { }
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction
    {
        public WaitForEndOfFrame() { }
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal enum Wait { Frame, Seconds, EndOfFrame, Routine, Custom }
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal bool done;
        internal int frame = -1;
        internal Wait wait;
        internal double until;
        internal CustomYieldInstruction custom;
        internal Coroutine nested;                 // sub-coroutine started for a yielded IEnumerator
        internal List<Coroutine> waiters;          // coroutines that yielded this one
        internal Coroutine() { }
    }

    // The runner: coroutines run to their first yield at once, then resume from EngineLoop.Step.
    internal static class Coroutines
    {
        internal static readonly List<Coroutine> all = new List<Coroutine>();

        internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine)
        {
            if (routine == null) { Debug.LogError("StartCoroutine: routine is null"); return null; }
            if (Object.IsNull(owner) || !owner.gameObject.IsLive)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + owner?.name + "' is inactive!");
                return null;
            }
            var c = new Coroutine { owner = owner, routine = routine };
            all.Add(c);
            Advance(c);
            return c;
        }

        static void Advance(Coroutine c)
        {
            while (!c.done)
            {
                bool more;
                try { more = c.routine.MoveNext(); }
                catch (Exception e) { EngineLoop.Report(e); more = false; }
                if (c.done) return;
                if (!more) { Finish(c); return; }
                c.frame = Time.frameCount;
                c.custom = null;
                object y = c.routine.Current;
                switch (y)
                {
                    case WaitForSeconds w: c.wait = Coroutine.Wait.Seconds; c.until = Time.timeD + w.seconds; return;
                    case WaitForEndOfFrame _: c.wait = Coroutine.Wait.EndOfFrame; return;
                    case Coroutine sub:
                        if (sub.done) { c.wait = Coroutine.Wait.Frame; return; }
                        c.wait = Coroutine.Wait.Routine; (sub.waiters ??= new List<Coroutine>()).Add(c); return;
                    case CustomYieldInstruction cy:
                        if (!cy.keepWaiting) continue;
                        c.wait = Coroutine.Wait.Custom; c.custom = cy; return;
                    case IEnumerator e:
                        var n = new Coroutine { owner = c.owner, routine = e };
                        all.Add(n);
                        Advance(n);
                        if (n.done) continue;
                        c.nested = n; c.wait = Coroutine.Wait.Routine; (n.waiters ??= new List<Coroutine>()).Add(c); return;
                    default: c.wait = Coroutine.Wait.Frame; return;
                }
            }
        }

        static void Finish(Coroutine c)
        {
            c.done = true;
            if (c.waiters == null) return;
            foreach (var w in c.waiters.ToArray())
                if (!w.done && w.wait == Coroutine.Wait.Routine) { w.nested = null; Advance(w); }
        }

        internal static void Stop(Coroutine c)
        {
            if (c == null || c.done) return;
            c.done = true;
            if (c.nested != null) Stop(c.nested);
        }

        internal static void StopMatching(MonoBehaviour owner, Func<Coroutine, bool> match)
        {
            foreach (var c in all.ToArray())
                if (!c.done && ReferenceEquals(c.owner, owner) && match(c)) Stop(c);
        }

        // Resumes coroutines waiting for a new frame, for time or for a condition (after Update).
        internal static void RunFrame()
        {
            foreach (var c in all.ToArray())
            {
                if (c.done || c.frame == Time.frameCount) continue;
                if (Object.IsNull(c.owner) || !c.owner.gameObject.IsLive) { Stop(c); continue; }
                bool ready = c.wait switch
                {
                    Coroutine.Wait.Frame => true,
                    Coroutine.Wait.Seconds => Time.timeD >= c.until - 1e-9,
                    Coroutine.Wait.Custom => !c.custom.keepWaiting,
                    _ => false,
                };
                if (ready) Advance(c);
            }
            all.RemoveAll(c => c.done);
        }

        // Resumes coroutines that yielded WaitForEndOfFrame before this point of the frame.
        internal static void RunEndOfFrame()
        {
            // In this stub these coroutines resume right after LateUpdate because nothing is
            // drawn, whereas Unity resumes WaitForEndOfFrame only after every camera and the GUI
            // have rendered.
            foreach (var c in all.FindAll(c => !c.done && c.wait == Coroutine.Wait.EndOfFrame))
            {
                if (c.done || c.wait != Coroutine.Wait.EndOfFrame) continue;
                if (Object.IsNull(c.owner) || !c.owner.gameObject.IsLive) { Stop(c); continue; }
                Advance(c);
            }
            all.RemoveAll(c => c.done);
        }
    }
}
