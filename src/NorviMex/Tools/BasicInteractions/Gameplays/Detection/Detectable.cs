/*
 * Lets an object answer a detection attempt. The attempt succeeds only when detection is allowed
 * and the object is either not yet detected or allowed to repeat. Each success sets the detected
 * flag and raises OnDetected.
 */
using UnityEngine;
using UnityEngine.Events;

namespace NorviMex.Tools.BasicInteractions.Gameplays.Detection
{
    public class Detectable : MonoBehaviour, IDetectable
    {
        [SerializeField] protected bool _canBeDetected = true;
        public bool CanBeDetected { get { return _canBeDetected; } set { _canBeDetected = value; } }

        [SerializeField] protected bool _canBeDetectedMultipleTimes = false;
        public bool CanBeDetectedMultipleTimes { get { return _canBeDetectedMultipleTimes; } set { _canBeDetectedMultipleTimes = value; } }

        /// <summary>
        /// Set on the first success; nothing in this class clears it.
        /// </summary>
        protected bool _isDetected = false;
        public bool IsDetected { get { return _isDetected; } }
        
        public UnityEvent OnDetected = null;

        /// <summary>
        /// Returns false with no side effects when blocked. Both conditions must hold: for example,
        /// an object already detected with repeats off fails even while CanBeDetected is true.
        /// </summary>
        public virtual bool TryToDetect()
        {
            if(!IsDetected || CanBeDetectedMultipleTimes)
            {
                if(CanBeDetected)
                {
                    Detected();
                    return true;
                }
            }

            return false;
        }

        protected virtual void Detected()
        {
            _isDetected = true;

            OnDetected?.Invoke();
        }
    }
}
