/*
 * Exposes the base class's grab, ungrab, use and unuse handlers as inspector events. Each override
 * invokes its matching UnityEvent and does nothing else.
 */
using UnityEngine.Events;
using NorviMex.Tools.VALSARIO;

namespace NorviMex.Tools.BasicInteractions.TriggerSystem
{
    public class InteractableEvent : InteractableAbstract
    {
        public UnityEvent OnObjectGrabbed;
        public UnityEvent OnObjectUngrabbed;

        public UnityEvent OnObjectUsed;
        public UnityEvent OnObjectUnused;

        /// <summary>
        /// Each handler invokes its event directly, so every event field needs an instance when the
        /// handler runs.
        /// </summary>
        protected override void ObjectUnused(object sender, InteractableObjectEventArgs e)
        {
            OnObjectUnused.Invoke();
        }

        protected override void ObjectUsed(object sender, InteractableObjectEventArgs e)
        {
            OnObjectUsed.Invoke();        
        }

        protected override void ObjectUngrabbed(object sender, InteractableObjectEventArgs e)
        {
            OnObjectUngrabbed.Invoke();
        }

        protected override void ObjectGrabbed(object sender, InteractableObjectEventArgs e)
        {
            OnObjectGrabbed.Invoke();
        }
    }

}
