/*
 * Pairs a handler delegate with the event it was registered for, so the manager can both invoke it
 * and find it again. Two listeners are equal when their delegates compare equal and their events
 * share a key. Removal relies on this, since it builds a fresh Listener to look up the stored one.
 */
using System;
using UnityEngine;

namespace NorviMex.Tools.Core.Event
{
    [System.Serializable]
    public class Listener
    {
        public delegate void EventListenerDelegate<T>(T _event) where T : IEvent;

        public object delegateMethod;
        public IEvent associatedEvent;

        public Listener(ref object _delegate, IEvent _dest)
        {
            this.delegateMethod = _delegate;
            this.associatedEvent = _dest;
        }

        /// <summary>
        /// DynamicInvoke passes the event as the single argument, and it throws if the event's
        /// runtime type does not fit the handler's parameter type.
        /// </summary>
        public void Invoke(IEvent _event)
        {
            ((Delegate)delegateMethod).DynamicInvoke(_event);
        }

        #region probablyUseful
        public static bool operator ==(Listener obj1, Listener obj2)
        {
            return obj1.Equals(obj2);
        }

        public static bool operator !=(Listener obj1, Listener obj2)
        {
            return !obj1.Equals(obj2);
        }

        public override bool Equals(object obj)
        {
            if (obj == null)
                return false;

            Listener p = obj as Listener;

            if ((object)p == null)
                return false;

            return Equals(p);
        }

        public bool Equals(Listener p)
        {
            if ((object)p == null)
                return false;

            return ((Delegate)delegateMethod == (Delegate)p.delegateMethod && associatedEvent.GetKey() == p.associatedEvent.GetKey());
        }

        public override int GetHashCode()
        {
            return (this.delegateMethod.ToString() + this.associatedEvent.GetKey()).GetHashCode();
        }
        #endregion
    }
}
