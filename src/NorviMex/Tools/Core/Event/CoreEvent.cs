/*
 * Base class for events: subclasses supply the routing key, and IsEquals compares runtime types
 * only.
 */
using UnityEngine;

namespace NorviMex.Tools.Core.Event
{
    public abstract class CoreEvent : IEvent
    {
        public abstract string GetKey();

        public virtual bool IsEquals(IEvent evt)
        {
            return evt.GetType() == this.GetType();
        }
    }
}
