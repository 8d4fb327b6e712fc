/*
 * Checks whether an object is the GameObject of one of the listed colliders, inverting the answer
 * when isDenied is set; null entries are skipped.
 */
using UnityEngine;

namespace NorviMex.Tools.BasicInteractions.TriggerSystem
{
    public class ObjectCondition : MonoBehaviour, ICondition
    {
        [Tooltip("If checked the collider if the collider is found it will return false")]
        public bool isDenied;
        public Collider [] colliders;
        
        public bool Check(GameObject col)
        {
            foreach(Collider c in colliders)
            {
                if (c)
                    if (c.gameObject.Equals(col))
                        return !isDenied;
            }
            return isDenied;
        }
    }
}
