/*
 * Turns a single handle around its local Y by the angle its user's hand sweeps in the handle
 * parent's horizontal plane, keeping the summed rotation between minLimit and maxLimit and
 * reporting each change through OnRotationChanged. Update measures the delta each frame and
 * ApplyRotation turns the handle and updates the total.
 */
using System;
using NorviMex.Tools.VALSARIO;
using UnityEngine;
using UnityEngine.Events;

namespace NorviMex.Tools.BasicInteractions
{
    public class IF_Interactable_Simple_Valve : MonoBehaviour
    {
        [Serializable]
        public class UnityEventFloat : UnityEvent <float> {}
        
        public VALSARIO_InteractableObject interactableObject;
        [Range(-180f, 180f)] public float minLimit;
        public float rotation { get; protected set;  }
        [Range(-180f, 180f)] public float maxLimit;

        public UnityEventFloat OnRotationChanged;
        
        private float deltaAnglePrimary;
        private Vector3 lastposFirst;

        private void OnValidate()
        {
            // Keeps minLimit no greater than maxLimit when either is edited in the Inspector.
            minLimit = Mathf.Min(minLimit, maxLimit);
            maxLimit = Mathf.Max(minLimit, maxLimit);
        }

        private void OnDrawGizmosSelected()
        {
            Gizmos.DrawRay(transform.position, Quaternion.AngleAxis(minLimit, Vector3.up) * transform.forward);
            Gizmos.DrawRay(transform.position, Quaternion.AngleAxis(maxLimit, Vector3.up) * transform.forward);
        }

        private void Update()
        {
            if (interactableObject.IsUsing()) {
                Vector3 newposSecond = interactableObject.transform.parent.InverseTransformPoint(interactableObject.GetUsingObject().transform.position);
                newposSecond.y = 0;
                deltaAnglePrimary = Vector3.SignedAngle(lastposFirst, newposSecond, interactableObject.transform.parent.up);
                // Each frame's turn is capped at 10 degrees either way.
                deltaAnglePrimary = Mathf.Clamp(deltaAnglePrimary, -10, 10);
                lastposFirst = newposSecond;
               
                // The step is cut so the total never passes a limit; with rotation 170, maxLimit
                // 175 and a delta of 8, only 5 is applied.
                if (deltaAnglePrimary > 0)
                {
                    if (rotation < maxLimit)
                        ApplyRotation(Mathf.Min(deltaAnglePrimary, maxLimit - rotation));
                }
                else if (deltaAnglePrimary < 0)
                {
                    if (rotation > minLimit)
                        ApplyRotation(Mathf.Max(deltaAnglePrimary, minLimit - rotation));
                }           
            }
            else
            {
                // Reset while idle; Unity's SignedAngle returns 0 against a zero vector, so the
                // first frame of a grab does not turn the handle.
                lastposFirst = Vector3.zero;
            }
        }

        private void ApplyRotation(float deltaAngle)
        {
            interactableObject.transform.Rotate(0f, deltaAngle, 0f);
            rotation += deltaAngle;
            OnRotationChanged?.Invoke(rotation);
        }
    }
}
