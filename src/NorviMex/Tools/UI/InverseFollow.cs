/*
 * Each frame moves this object's local z 30% of the way toward the target's local z, negated and
 * scaled by factor, and leaves x and y unchanged.
 */
using UnityEngine;
namespace NorviMex.Tools.UI
{
    public class InverseFollow : MonoBehaviour
    {

        public Transform followTarget;
        public float factor;
        void Update()
        {
            transform.localPosition = Vector3.Lerp(transform.localPosition,
                (new Vector3(transform.localPosition.x,
                    transform.localPosition.y, -followTarget.transform.localPosition.z * factor)), 0.3f);
        }
    }
}
