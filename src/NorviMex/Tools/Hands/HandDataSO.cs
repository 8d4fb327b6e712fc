/*
 * Asset wrapping one HandData value, created from the Tools/Hands menu.
 */
using UnityEngine;

namespace NorviMex.Tools.Hands
{
    [CreateAssetMenu(menuName = "Tools/Hands/HandData", fileName = "HandData")]
    public class HandDataSO : ScriptableObject
    {
        public HandData data;
    }
}
