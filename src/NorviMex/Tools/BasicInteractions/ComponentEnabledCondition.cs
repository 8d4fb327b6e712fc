/*
 * Holds as a condition while the referenced component is enabled, read again at each check.
 */
using UnityEngine;

namespace NorviMex.Tools.BasicInteractions
{
    public class ComponentEnabledCondition : MonoBehaviour, ICondition
    {
        [SerializeField]
        protected MonoBehaviour _componentToCheck;

        public bool CheckCondition()
        {
            return _componentToCheck.enabled;
        }
    }
}
