// Stand-in of Unity's coroutines: Coroutine, the yield instructions and their scheduler.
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
        internal readonly MonoBehaviour owner;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal object waitingFor;
        internal float resumeTime;
        internal bool finished;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            this.owner = owner;
            stack.Push(routine);
        }
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    public sealed class WaitForFixedUpdate : YieldInstruction
    {
    }

    public sealed class WaitForEndOfFrame : YieldInstruction
    {
    }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }

        public object Current => null;

        public bool MoveNext() => keepWaiting;

        public virtual void Reset()
        {
        }
    }

    public sealed class WaitForSecondsRealtime : CustomYieldInstruction
    {
        private readonly float endTime;

        public WaitForSecondsRealtime(float time)
        {
            endTime = Time.unscaledTime + time;
        }

        public override bool keepWaiting => Time.unscaledTime < endTime;
    }

    public sealed class WaitUntil : CustomYieldInstruction
    {
        private readonly Func<bool> predicate;

        public WaitUntil(Func<bool> predicate)
        {
            this.predicate = predicate;
        }

        public override bool keepWaiting => !predicate();
    }

    internal static class Coroutines
    {
        internal enum Phase
        {
            FixedUpdate,
            Update,
            EndOfFrame
        }

        private static readonly List<Coroutine> running = new List<Coroutine>();

        internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine)
        {
            var coroutine = new Coroutine(owner, routine);
            running.Add(coroutine);
            Advance(coroutine);
            return coroutine;
        }

        /// <summary>Runs the coroutine until it yields something to wait for, or ends.</summary>
        private static void Advance(Coroutine coroutine)
        {
            while (!coroutine.finished)
            {
                IEnumerator top = coroutine.stack.Peek();
                bool more;
                try
                {
                    more = top.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogException(e, coroutine.owner);
                    Finish(coroutine);
                    return;
                }
                if (coroutine.finished)
                {
                    return;
                }
                if (!more)
                {
                    coroutine.stack.Pop();
                    if (coroutine.stack.Count == 0)
                    {
                        Finish(coroutine);
                        return;
                    }
                    continue;
                }
                object current = top.Current;
                if (current is IEnumerator nested && !(current is CustomYieldInstruction))
                {
                    coroutine.stack.Push(nested);
                    continue;
                }
                if (current is WaitForSeconds wait)
                {
                    coroutine.resumeTime = Time.time + wait.seconds;
                }
                coroutine.waitingFor = current ?? Waiting.NextFrame;
                return;
            }
        }

        private static void Finish(Coroutine coroutine)
        {
            coroutine.finished = true;
            running.Remove(coroutine);
        }

        private static class Waiting
        {
            internal static readonly object NextFrame = new object();
        }

        private static bool Ready(Coroutine coroutine, Phase phase)
        {
            switch (coroutine.waitingFor)
            {
                case WaitForFixedUpdate _:
                    return phase == Phase.FixedUpdate;
                case WaitForEndOfFrame _:
                    return phase == Phase.EndOfFrame;
                default:
                    if (phase != Phase.Update)
                    {
                        return false;
                    }
                    break;
            }
            switch (coroutine.waitingFor)
            {
                case WaitForSeconds _:
                    return Time.time >= coroutine.resumeTime;
                case CustomYieldInstruction custom:
                    return !custom.keepWaiting;
                case Coroutine other:
                    return other.finished;
                case AsyncOperation operation:
                    return operation.isDone;
                default:
                    return true;
            }
        }

        internal static void Resume(Phase phase)
        {
            foreach (Coroutine coroutine in running.ToArray())
            {
                if (coroutine.finished || coroutine.owner.isDestroyed || !Ready(coroutine, phase))
                {
                    continue;
                }
                coroutine.waitingFor = null;
                Advance(coroutine);
            }
        }

        internal static void Stop(MonoBehaviour owner, Coroutine coroutine)
        {
            if (coroutine != null && ReferenceEquals(coroutine.owner, owner))
            {
                Finish(coroutine);
            }
        }

        internal static void StopAll(MonoBehaviour owner)
        {
            foreach (Coroutine coroutine in running.ToArray())
            {
                if (ReferenceEquals(coroutine.owner, owner))
                {
                    Finish(coroutine);
                }
            }
        }

        internal static void Clear() => running.Clear();
    }
}
