// Stand-in for Unity's coroutines and yield instructions: null, WaitForSeconds, WaitUntil,
// WaitForEndOfFrame, WaitForFixedUpdate, a nested IEnumerator, a Coroutine, an AsyncOperation or a
// CustomYieldInstruction, stepped by PlayerLoopStandIn.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class YieldInstruction
    {
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float m_Seconds;

        public WaitForSeconds(float seconds) { m_Seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction
    {
    }

    public sealed class WaitForFixedUpdate : YieldInstruction
    {
    }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }

        public object Current => null;

        public bool MoveNext() => keepWaiting;

        public virtual void Reset() { }
    }

    public sealed class WaitUntil : CustomYieldInstruction
    {
        private readonly Func<bool> m_Predicate;

        public WaitUntil(Func<bool> predicate) { m_Predicate = predicate; }

        public override bool keepWaiting => !m_Predicate();
    }

    public class AsyncOperation : YieldInstruction
    {
        private Action<AsyncOperation> m_Completed;

        public bool isDone { get; private set; }

        /// <summary>
        /// Progress jumps straight from 0 to 1 here, while Unity reports partial progress as a load
        /// proceeds.
        /// </summary>
        public virtual float progress => isDone ? 1f : 0f;

        /// <summary>
        /// The value is only stored; Unity uses it to order pending asynchronous operations.
        /// </summary>
        public int priority { get; set; }

        public event Action<AsyncOperation> completed
        {
            add
            {
                if (isDone) value(this);
                else m_Completed += value;
            }
            remove => m_Completed -= value;
        }

        /// <summary>Marks the operation done and calls back its listeners (inside the loop).</summary>
        public void Complete()
        {
            if (isDone) return;
            isDone = true;
            Action<AsyncOperation> callbacks = m_Completed;
            m_Completed = null;
            callbacks?.Invoke(this);
        }
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour m_Owner;
        internal readonly Stack<IEnumerator> m_Stack = new Stack<IEnumerator>();
        internal object m_Wait;
        internal int m_WaitFrame;
        internal float m_WaitUntil;
        internal bool m_Done;
        internal string m_MethodName;
        internal IEnumerator m_Root;
    }

    internal static class Coroutines
    {
        internal enum Phase
        {
            Fixed,
            Update,
            EndOfFrame
        }

        private static readonly List<Coroutine> s_Running = new List<Coroutine>();

        internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine)
        {
            var c = new Coroutine { m_Owner = owner, m_Root = routine };
            c.m_Stack.Push(routine);
            s_Running.Add(c);
            Advance(c);
            return c;
        }

        internal static void Step(Phase phase)
        {
            foreach (Coroutine c in s_Running.ToArray())
            {
                if (c.m_Done) continue;
                if (Object.IsNull(c.m_Owner) || !c.m_Owner.gameObject.activeInHierarchy)
                {
                    Finish(c);
                    continue;
                }
                if (IsReady(c, phase)) Advance(c);
            }
        }

        private static bool IsReady(Coroutine c, Phase phase)
        {
            switch (c.m_Wait)
            {
                case WaitForEndOfFrame _:
                    return phase == Phase.EndOfFrame;
                case WaitForFixedUpdate _:
                    return phase == Phase.Fixed;
                default:
                    if (phase != Phase.Update) return false;
                    break;
            }
            switch (c.m_Wait)
            {
                case WaitForSeconds _:
                    return Time.time >= c.m_WaitUntil;
                case Coroutine other:
                    return other.m_Done;
                case AsyncOperation op:
                    return op.isDone;
                default:
                    return Time.frameCount > c.m_WaitFrame;
            }
        }

        private static void Advance(Coroutine c)
        {
            while (!c.m_Done)
            {
                IEnumerator top = c.m_Stack.Peek();
                bool moved;
                try { moved = top.MoveNext(); }
                catch (Exception e)
                {
                    Debug.LogException(e, c.m_Owner);
                    Finish(c);
                    return;
                }
                if (!moved)
                {
                    c.m_Stack.Pop();
                    if (c.m_Stack.Count == 0) Finish(c);
                    continue;
                }
                object current = top.Current;
                if (current is IEnumerator nested)
                {
                    c.m_Stack.Push(nested);
                    continue;
                }
                c.m_Wait = current;
                c.m_WaitFrame = Time.frameCount;
                if (current is WaitForSeconds seconds) c.m_WaitUntil = Time.time + seconds.m_Seconds;
                return;
            }
        }

        private static void Finish(Coroutine c)
        {
            c.m_Done = true;
            s_Running.Remove(c);
        }

        internal static void Stop(MonoBehaviour owner, Coroutine routine)
        {
            if (routine != null && ReferenceEquals(routine.m_Owner, owner)) Finish(routine);
        }

        internal static void Stop(MonoBehaviour owner, IEnumerator routine)
            => StopWhere(owner, c => c.m_Root == routine);

        internal static void Stop(MonoBehaviour owner, string methodName)
            => StopWhere(owner, c => c.m_MethodName == methodName);

        internal static void StopAll(MonoBehaviour owner, bool withInvokes = false)
            => StopWhere(owner, c => withInvokes || c.m_MethodName == null || !c.m_MethodName.StartsWith("Invoke:"));

        internal static void StopWhere(MonoBehaviour owner, Func<Coroutine, bool> predicate)
        {
            foreach (Coroutine c in s_Running.Where(c => ReferenceEquals(c.m_Owner, owner) && predicate(c)).ToArray()) Finish(c);
        }

        internal static void Clear() => s_Running.Clear();
    }
}
