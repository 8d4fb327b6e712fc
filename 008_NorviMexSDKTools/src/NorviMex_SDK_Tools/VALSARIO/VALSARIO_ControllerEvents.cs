using UnityEngine;

namespace NorviMex.Tools.VALSARIO
{
    /// <summary>
    /// The controllers' events. InputsEnabled mutes them all (e.g. while an error is shown in VR).
    /// </summary>
    public class VALSARIO_ControllerEvents : MonoBehaviour
    {
        public static bool InputsEnabled { get; set; } = true;
    }
}
