using UnityEngine;
using UnityEngine.Events;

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

    public class VALSARIO_InteractableObjectCondition : MonoBehaviour, ICondition
    {
        [SerializeField]
        protected VALSARIO.VALSARIO_InteractableObject _interactableObject;

        [SerializeField]
        protected bool _mustBeGrabbable;
        [SerializeField]
        protected bool _mustBeUsable;

        public bool CheckCondition()
        {
            return (!_mustBeGrabbable || _interactableObject.isGrabbable) 
                && (!_mustBeUsable || _interactableObject.isUsable);
        }
    }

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
