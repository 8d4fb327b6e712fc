/*
 * Trigger that raises OnEnter or OnExit for objects that pass the base class's conditions.
 */
using UnityEngine;
using UnityEngine.Events;


namespace NorviMex.Tools.BasicInteractions.TriggerSystem
{
    public class TriggerUnityEvent : BaseTrigger
    {
        /// <summary>
        /// The event to call when an object trigger
        /// </summary>
        [Header("Trigger events")]
        public UnityEventGameObject OnEnter;
        public UnityEventGameObject OnExit;

        protected override void TriggerEnter(GameObject obj)
        {
            // Listeners receive the other collider's GameObject, not the trigger's own.
            OnEnter.Invoke(obj);
        }

        protected override void TriggerExit(GameObject obj)
        {
            OnExit.Invoke(obj);
        }
    }
}
