/*
 * Makes an object a target for interactors whose ID matches, with an optional gate from an
 * ICondition on another object. It fires an inspector event when interacted with.
 */
using UnityEngine;
using UnityEngine.Events;

namespace NorviMex.Tools.BasicInteractions
{
    public class GenericContextualizedInteractable : MonoBehaviour
    {
        [SerializeField]
        protected int _interactorID = 0;
        [SerializeField]
        protected GameObject _conditionObject;

        [SerializeField]
        protected UnityEvent OnInteraction = null;

        protected ICondition _condition;

        void Awake()
        {
            if(_conditionObject!= null)
            {
                // Resolved once in Awake; a condition object without an ICondition leaves no gate.
                _condition = _conditionObject.GetComponent<ICondition>();
            }
        }

        public bool CanInteractWith(int interactorID)
        {
            return interactorID == _interactorID 
                && (_condition == null || _condition.CheckCondition());
        }

        public void Interact()
        {
            OnInteraction?.Invoke();
        }
    }
}
