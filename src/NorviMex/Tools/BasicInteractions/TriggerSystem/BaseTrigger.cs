/*
 * Base class for trigger volumes. It passes objects that enter or leave to subclass hooks, but
 * only while the component is enabled and every condition component on this object accepts the
 * other object. The conditions are gathered in Start and cached, and the check fetches them again
 * if the cache is still unset.
 */
using UnityEngine;


namespace NorviMex.Tools.BasicInteractions.TriggerSystem
{
    [AddComponentMenu("Trigger/TriggerEvent")]
    public abstract class BaseTrigger : MonoBehaviour
    {

        /// <summary>
        /// Conditions to trigger
        /// </summary>
        private ICondition[] conditions;

        

        protected abstract void TriggerEnter(GameObject obj);
        protected abstract void TriggerExit(GameObject obj);

        protected virtual void Start()
        {
            RefreshCondition();
        }

        private void OnTriggerEnter(Collider col)
        {
            if (AllConditionsValids(col))
            {
                TriggerEnter(col.gameObject);
            }
        }

        private void OnTriggerExit(Collider col)
        {
            // Exits pass through the same conditions, so an object that stops passing between
            // entering and leaving produces no exit call.
            if (AllConditionsValids(col))
            {
                TriggerExit(col.gameObject);
            }
        }

        protected bool AllConditionsValids(Collider col)
        {
            if (!enabled)
            {
                return false;
            }

            if(conditions == null)
            {
                RefreshCondition();
            }

            // With no condition components the array is empty, and every object is accepted.
            if(conditions != null)
            {
                foreach (ICondition condition in conditions)
                {
                    if (!condition.Check(col.gameObject))
                    {
                        return false;
                    }
                }
            }
          
            return true;
        }

        /// <summary>
        /// Refresh the conditions list, used this function after lunching Destroy on a condition
        /// </summary>
        protected virtual void RefreshCondition()
        {
            conditions = GetComponents<ICondition>();
        }
    }
}
