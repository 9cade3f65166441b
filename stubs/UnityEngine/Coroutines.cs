// Stand-in for Unity's coroutine scheduler and yield instructions (Coroutine, WaitForEndOfFrame, CustomYieldInstruction, AsyncOperation).
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal object waitFor;
        internal bool finished;
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current { get { return null; } }
        public bool MoveNext() { return keepWaiting; }
        public virtual void Reset() { }
    }

    public class AsyncOperation : YieldInstruction
    {
        public virtual bool isDone { get; internal set; }
    }

    internal static class Coroutines
    {
        static readonly List<Coroutine> running = new List<Coroutine>();

        internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine)
        {
            var c = new Coroutine { owner = owner };
            c.stack.Push(routine);
            running.Add(c);
            Advance(c);
            return c;
        }

        internal static void Stop(MonoBehaviour owner, Predicate<Coroutine> match)
        {
            foreach (var c in running.ToArray())
                if (ReferenceEquals(c.owner, owner) && match(c)) { c.finished = true; running.Remove(c); }
        }

        internal static void Clear() { running.Clear(); }

        // Resumes every coroutine whose wait is over: the normal pass, or the end-of-frame pass.
        internal static void RunFrame(bool endOfFrame)
        {
            foreach (var c in running.ToArray())
            {
                if (c.finished) continue;
                if (!c.owner || !c.owner.gameObject || !c.owner.gameObject.activeInHierarchy) { c.finished = true; running.Remove(c); continue; }
                if ((c.waitFor is WaitForEndOfFrame) != endOfFrame) continue;
                if (!Ready(c)) continue;
                Advance(c);
            }
        }

        static bool Ready(Coroutine c)
        {
            switch (c.waitFor)
            {
                case Coroutine other: return other.finished;
                case AsyncOperation op: return op.isDone;
                default: return true;
            }
        }

        static void Advance(Coroutine c)
        {
            while (!c.finished)
            {
                var top = c.stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception e) { Debug.LogException(e); Finish(c); return; }
                if (!more)
                {
                    c.stack.Pop();
                    if (c.stack.Count == 0) { Finish(c); return; }
                    continue;
                }
                var y = top.Current;
                if (y is IEnumerator nested) { c.stack.Push(nested); continue; }
                c.waitFor = y;
                return;
            }
        }

        static void Finish(Coroutine c)
        {
            c.finished = true;
            running.Remove(c);
        }
    }
}
