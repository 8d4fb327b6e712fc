/*
 * Asset pairing a left and a right HandDataSO, created from the Tools/Hands menu.
 */
using UnityEngine;

namespace NorviMex.Tools.Hands
{
    [CreateAssetMenu(menuName = "Tools/Hands/HandPairData", fileName = "HandPairData")]
    public class HandPairData : ScriptableObject
    {
        public HandDataSO leftData;
        public HandDataSO rightData;
    }
}
