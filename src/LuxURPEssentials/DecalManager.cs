/*
 * Mirrors this component's inspector toggle into a static flag shared by all code.
 */
using UnityEngine;

namespace LuxURPEssentials
{
    [ExecuteAlways]
    public class DecalManager : MonoBehaviour
    {
        static public bool DrawDecalGizmos = true;
        public bool Gizmos = true;

        /// <summary>
        /// Unity calls this when inspector values change, so the flag follows edits outside Play
        /// Mode.
        /// </summary>
        void OnValidate()
        {
            DrawDecalGizmos = Gizmos;
        }
    }
}
