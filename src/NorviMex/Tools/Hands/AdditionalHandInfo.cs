/*
 * Per-prefab settings that HandsController reads after it instantiates a hand: an ID that the ID
 * getters report, and a flag that mirrors the right hand on X.
 */
using UnityEngine;

namespace NorviMex.Tools.Hands
{
    public class AdditionalHandInfo : MonoBehaviour
    {
        /// <summary>
        /// HandsController also returns -1 when a hand has no AdditionalHandInfo, so "unset" and
        /// "missing" look the same to callers.
        /// </summary>
        [Tooltip("ID of this hand. " +
            "Useful to know which hand is currently on without having to track it manually in scripts. " +
            "Default is -1, and all negative numbers should be considered not set.")]
        [SerializeField]
        protected int _ID = -1;
        /// <summary>
        /// When true, HandsController flips the right hand on X, so a local scale of (1,1,1)
        /// becomes (-1,1,1).
        /// </summary>
        [Tooltip("If true, you can use the same hand prefab for both hands, and the right hand will be inversed on the X scale (scale.x * -1).")]
        [SerializeField]
        protected bool _inverseXScaleForRightHand = true;

        public int ID { get { return _ID; } }
        public bool InverseXScaleForRightHand { get { return _inverseXScaleForRightHand; } }
    }
}
