/*
 * Casts a ray from this object's position along its forward axis and tries to detect whatever it
 * hits. DetectWithResult first checks CanDetect, then the raycast, then looks for an IDetectable
 * on the hit, and then asks that target to accept. Each branch returns one of the five
 * DetectionInfo outcomes and raises the matching UnityEvent through a virtual method. Subclasses
 * can override those methods to react without changing the sequence. Detect runs the same steps
 * and discards the outcome.
 */
using UnityEngine;
using UnityEngine.Events;

namespace NorviMex.Tools.BasicInteractions.Gameplays.Detection
{
    public enum DetectionInfo
    {
        Unavailable,
        NothingHit,
        NoDetectableFound,
        Failed,
        Successful
    }

    public class Detector : MonoBehaviour, IDetector
    {
        [SerializeField] protected bool _canDetect = true;
        [SerializeField] protected LayerMask _layerMask;
        [SerializeField] protected QueryTriggerInteraction _queryTriggerInteraction;
        public bool CanDetect { get { return _canDetect; } set { _canDetect = value; } }
        
        [Min(0.01f)][SerializeField] protected float _maxDistance = 100f;

        #region Events
        public UnityEvent OnSuccessfulDetection = null;
        public UnityEvent OnFailedDetection = null;
        public UnityEvent OnNoDetectableFound = null;
        public UnityEvent OnNothingHit = null;
        public UnityEvent OnUnavailable = null;
        #endregion

        #region IDetector
        public virtual void Detect()
        {
            DetectWithResult();
        }

        /// <summary>
        /// The checks run in a fixed order and return at the first match, so each call raises
        /// exactly one event.
        /// </summary>
        public virtual DetectionInfo DetectWithResult()
        {
            if (!CanDetect)
            {
                Unavailable();
                return DetectionInfo.Unavailable;
            }

            // Only the nearest hit within _maxDistance is examined, so a non-detectable collider
            // in front of a detectable one yields NoDetectableFound. The layer mask and the
            // trigger setting decide which colliders the ray can hit.
            if(Physics.Raycast(transform.position, transform.forward, out RaycastHit hit, _maxDistance, _layerMask, _queryTriggerInteraction))
            {
                // Searches the hit object and then its parents, so the component may sit on any
                // ancestor of the collider.
                IDetectable detectable = hit.transform.GetComponentInParent<IDetectable>();
                if (detectable != null)
                {
                    // Failed means a target was found but refused, for example one already
                    // detected with repeats off.
                    if(detectable.TryToDetect()) 
                    {
                        SuccessfullDetection();
                        return DetectionInfo.Successful;
                    }
                    else
                    {
                        FailedDetection();
                        return DetectionInfo.Failed;
                    }
                }
                else
                {
                    NoDetectableFound();
                    return DetectionInfo.NoDetectableFound;
                }
            }
            else
            {
                NothingHit();
                return DetectionInfo.NothingHit;
            }
        }
        #endregion

        protected virtual void SuccessfullDetection()
        {
            OnSuccessfulDetection?.Invoke();
        }

        protected virtual void FailedDetection()
        {
            OnFailedDetection?.Invoke();
        }

        protected virtual void NoDetectableFound()
        {
            OnNoDetectableFound?.Invoke();
        }

        protected virtual void NothingHit()
        {
            OnNothingHit?.Invoke();
        }

        protected virtual void Unavailable()
        {
            OnUnavailable?.Invoke();
        }
    }
}
