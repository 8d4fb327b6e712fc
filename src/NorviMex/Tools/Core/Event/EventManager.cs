/*
 * Routes events to handlers by string key. Handlers are stored per key as Listener entries.
 * Trigger looks up the event's key and calls each handler at once, on the caller's thread. Enqueue
 * buffers events under a lock, and Update, which Unity calls each frame, drains that buffer in
 * arrival order through Trigger. A counter that Update resets flags unusually many triggers
 * between two updates.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace NorviMex.Tools.Core.Event 
{
    [System.Serializable]
	public class EventManager : UnitySingleton<EventManager> 
    {
        private readonly Dictionary<string, List<Listener>> m_eventsComponents = new Dictionary<string, List<Listener>>();
        private readonly Queue<IEvent> m_eventToTreat = new Queue<IEvent>();
        private object m_eventToTreatLock = new object();
        List<Listener> observersToRemove = new List<Listener>();
        private const float MAX_EVENT_LIMIT = 100;
        /// <summary>
        /// Counts Trigger calls since the last Update; because the check is a strict &gt; against
        /// 100, the error first appears on the 102nd call.
        /// </summary>
        private int triggerEventCount;

        public void Update()
        {
            lock (this.m_eventToTreatLock)
            {
                // The lock is reentrant on the same thread, so a handler that calls Enqueue here
                // adds to the queue, and this loop dispatches that event in the same pass.
                while (this.m_eventToTreat.Count > 0)
                {
                    Trigger(m_eventToTreat.Dequeue());
                }
                triggerEventCount = 0;
                m_eventToTreat.Clear();
            }
        }

        public void AddListener<T>(T _event, Listener.EventListenerDelegate<T> observer) where T : CoreEvent
        {
            _AddListener(_event, observer);
        }

        /// <summary>
        /// The throwaway instance exists only to supply the key, which is why T needs a
        /// parameterless constructor.
        /// </summary>
        public void AddListener<T>(Listener.EventListenerDelegate<T> observer) where T : CoreEvent, new() => _AddListener(new T(), observer);

        private void _AddListener(IEvent _name, object observer)
        {
            List<Listener> actionList = null;

            if (!m_eventsComponents.ContainsKey(_name.GetKey()))
            {
                actionList = new List<Listener>();
                m_eventsComponents.Add(_name.GetKey(), actionList);
            }
            else
            {
                actionList = m_eventsComponents[_name.GetKey()];
            }

            // Contains uses Listener equality (same delegate and same key), so registering the
            // same handler twice for one key keeps a single entry.
            Listener _listener = new Listener(ref observer, _name);
            if (!actionList.Contains(_listener))
            {
                actionList.Add(_listener);
            }
        }

        public void RemoveListener<T>(T _event, Listener.EventListenerDelegate<T> observer) where T : CoreEvent
        {
            _RemoveListener(_event, observer);
        }

        public void RemoveListener<T>(Listener.EventListenerDelegate<T> observer) where T : CoreEvent, new() => _RemoveListener(new T(), observer);

        private void _RemoveListener(IEvent _name, object observer)
        {
            if (m_eventsComponents.ContainsKey(_name.GetKey()))
            {
                // A new delegate made from the same method on the same object equals the stored
                // one, which is how this fresh Listener finds the registered entry.
                Listener _listener = new Listener(ref observer, _name);
                var actionList = m_eventsComponents[_name.GetKey()];

                // If method is already in there
                if (actionList.Contains(_listener))
                {
                    // Remove
                    actionList.Remove(_listener);
                }

                // If list is empty
                if (actionList.Count <= 0)
                {
                    // Remove external key
                    m_eventsComponents.Remove(_name.GetKey());
                }
            }
        }

        public void Trigger(IEvent _notification)
        {
            if (string.IsNullOrEmpty(_notification.GetKey()))
            {
                Debug.LogWarning("Null name sent to PostNotification.");
                return;
            }

            if (!m_eventsComponents.ContainsKey(_notification.GetKey()))
            {
                return;
            }

            List<Listener> actionList = m_eventsComponents[_notification.GetKey()];
            if (actionList == null)
            {
                Debug.LogWarning("Notify list not found in PostNotification: " + _notification.GetKey());
                return;
            }

            // Iterating over a copy lets handlers add or remove listeners for this key during
            // dispatch without breaking the enumeration.
            foreach (var item in actionList.ToList<Listener>())
            {
                if (item == null || item.delegateMethod == null)
                {
                    observersToRemove.Add(item);
                }
                else
                {
                    item.Invoke(_notification);
                }
            }

            if(triggerEventCount > MAX_EVENT_LIMIT)
            {
                Debug.LogError("Something is spamming the trigger event manager");
            }
            triggerEventCount++;


            foreach (var observer in observersToRemove)
                actionList.Remove(observer);
        }

        [System.Obsolete("May be retired in future version because it is more expansive")]
        public void Enqueue(IEvent _notification)
        {
            lock (m_eventToTreatLock)
            {
                m_eventToTreat.Enqueue(_notification);
                // Fires once the pending count passes 100, that is, at the 101st event queued
                // since the last drain.
                if (m_eventToTreat.Count > MAX_EVENT_LIMIT)
                {
                    Debug.LogError("Something is spamming the enqueue event manager");
                }
            }
        }
    }
}
