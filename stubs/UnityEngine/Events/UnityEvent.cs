// Stand-in for Unity's UnityEvent: runtime listeners, and persistent calls (a target and a method name, what
// the inspector wires) that are copied with the object by Instantiate.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);
    public delegate void UnityAction<T0, T1, T2>(T0 arg0, T1 arg1, T2 arg2);
    public delegate void UnityAction<T0, T1, T2, T3>(T0 arg0, T1 arg1, T2 arg2, T3 arg3);

    [Serializable]
    public class PersistentCall
    {
        public Object target;
        public string method;
        public string argument;
    }

    [Serializable]
    public abstract class UnityEventBase
    {
        private static readonly ConcurrentDictionary<(Type, string, int, bool), MethodInfo> s_Methods = new ConcurrentDictionary<(Type, string, int, bool), MethodInfo>();

        [SerializeField] private List<PersistentCall> calls = new List<PersistentCall>();
        private readonly List<Delegate> m_Listeners = new List<Delegate>();

        /// <summary>What the editor does when a call is wired in the inspector.</summary>
        public void AddPersistentCall(Object target, string method, string argument = null)
            => calls.Add(new PersistentCall { target = target, method = method, argument = argument });

        protected void AddDelegate(Delegate d) => m_Listeners.Add(d);

        /// <summary>
        /// Removes only the last matching listener here, whereas Unity's RemoveListener drops every
        /// registered entry with the same target and method.
        /// </summary>
        protected void RemoveDelegate(Delegate d)
        {
            int index = m_Listeners.LastIndexOf(d);
            if (index >= 0) m_Listeners.RemoveAt(index);
        }

        protected void InvokeAll(params object[] args)
        {
            foreach (PersistentCall call in calls.ToArray())
            {
                if (Object.IsNull(call.target) || string.IsNullOrEmpty(call.method)) continue;
                Object target = call.target;
                MethodInfo m = FindMethod(target.GetType(), call.method, args.Length, call.argument != null);
                // A view names the object ("@Path"): the call goes to its first component that has the method.
                if (m == null && target is GameObject go)
                    foreach (Component c in go.GetComponents<Component>())
                        if ((m = FindMethod(c.GetType(), call.method, args.Length, call.argument != null)) != null)
                        {
                            target = c;
                            break;
                        }
                if (m == null) continue;
                ParameterInfo[] methodParameters = m.GetParameters();
                object[] parameters = methodParameters.Length == 0 ? null
                    : call.argument != null ? new[] { Convert(call.argument, methodParameters[0].ParameterType) } : args;
                try { m.Invoke(target, parameters); }
                catch (TargetInvocationException e) { throw e.InnerException; }
            }
            // DynamicInvoke wraps a listener's exception in TargetInvocationException, and this
            // line does not unwrap it. Callers here see that wrapper. Unity instead calls the
            // listener delegate directly and lets the listener's own exception through.
            foreach (Delegate d in m_Listeners.ToArray()) d.DynamicInvoke(args);
        }

        private static MethodInfo FindMethod(Type type, string name, int argCount, bool hasArgument)
        {
            var key = (type, name, argCount, hasArgument);
            if (s_Methods.TryGetValue(key, out MethodInfo found)) return found;
            var candidates = type.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).Where(x => x.Name == name).ToArray();
            found = candidates.FirstOrDefault(x => x.GetParameters().Length == (hasArgument ? 1 : argCount))
                    ?? candidates.FirstOrDefault(x => x.GetParameters().Length == 0);
            return s_Methods[key] = found;
        }

        private static object Convert(string value, Type type)
        {
            if (type == typeof(string)) return value;
            if (type.IsEnum) return Enum.Parse(type, value, true);
            return System.Convert.ChangeType(value, type, System.Globalization.CultureInfo.InvariantCulture);
        }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) => AddDelegate(call);
        public void RemoveListener(UnityAction call) => RemoveDelegate(call);
        public void Invoke() => InvokeAll();
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) => AddDelegate(call);
        public void RemoveListener(UnityAction<T0> call) => RemoveDelegate(call);
        public void Invoke(T0 arg0) => InvokeAll(arg0);
    }

    [Serializable]
    public class UnityEvent<T0, T1> : UnityEventBase
    {
        public void AddListener(UnityAction<T0, T1> call) => AddDelegate(call);
        public void RemoveListener(UnityAction<T0, T1> call) => RemoveDelegate(call);
        public void Invoke(T0 arg0, T1 arg1) => InvokeAll(arg0, arg1);
    }

    [Serializable]
    public class UnityEvent<T0, T1, T2> : UnityEventBase
    {
        public void AddListener(UnityAction<T0, T1, T2> call) => AddDelegate(call);
        public void RemoveListener(UnityAction<T0, T1, T2> call) => RemoveDelegate(call);
        public void Invoke(T0 arg0, T1 arg1, T2 arg2) => InvokeAll(arg0, arg1, arg2);
    }
}
