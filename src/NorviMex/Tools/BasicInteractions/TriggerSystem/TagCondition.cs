/*
 * Passes an object whose tag matches the configured tag, via CompareTag.
 */
using UnityEngine;

namespace NorviMex.Tools.BasicInteractions.TriggerSystem
{
    public class TagCondition : MonoBehaviour, ICondition
    {
        public string tag;

        public bool Check(GameObject obj)
        {
            return obj.CompareTag(tag);
        }
    }
}
