/*
 * Holds as a condition when the interactable meets each requirement that is switched on.
 */
using UnityEngine;

namespace NorviMex.Tools.BasicInteractions
{
    public class VALSARIO_InteractableObjectCondition : MonoBehaviour, ICondition
    {
        [SerializeField]
        protected VALSARIO.VALSARIO_InteractableObject _interactableObject;

        [SerializeField]
        protected bool _mustBeGrabbable;
        [SerializeField]
        protected bool _mustBeUsable;

        /// <summary>
        /// A flag left off imposes nothing, so with both flags off the check is always true.
        /// </summary>
        public bool CheckCondition()
        {
            return (!_mustBeGrabbable || _interactableObject.isGrabbable) 
                && (!_mustBeUsable || _interactableObject.isUsable);
        }
    }
}
