/*
 * Passes an object when the bit for its layer is set in the layer mask.
 */
using UnityEngine;

namespace NorviMex.Tools.BasicInteractions.TriggerSystem
{
    public class LayerCondition : MonoBehaviour, ICondition
    {
        public LayerMask layermask;

        public bool Check(GameObject obj)
        {
            return (layermask.value & (1 << obj.layer)) == (1 << obj.layer);
        }
    }
}
