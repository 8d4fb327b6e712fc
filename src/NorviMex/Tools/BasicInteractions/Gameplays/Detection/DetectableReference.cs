/*
 * Forwards a detection attempt to a Detectable on another object, so a hit on this object counts
 * for that one.
 */
using UnityEngine;
using UnityEngine.Events;

namespace NorviMex.Tools.BasicInteractions.Gameplays.Detection
{
    public class DetectableReference : MonoBehaviour, IDetectable
    {
        [SerializeField] protected Detectable _detectable = null;

        public virtual bool TryToDetect()
        {
            return _detectable.TryToDetect();
        }
    }
}
