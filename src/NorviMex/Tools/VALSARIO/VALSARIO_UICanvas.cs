using UnityEngine;

namespace NorviMex.Tools.VALSARIO
{
    /// <summary>
    /// Marks a world-space canvas as one the VR pointers interact with, while enabled.
    /// </summary>
    public class VALSARIO_UICanvas : MonoBehaviour
    {
    }
}
