using NorviMex.Tools.VALSARIO;
using UnityEngine;

namespace NorviMex.Tools.UI
{
    /// <summary>
    /// One button of a controller's picture (ControllerPerspectiveReference): ControllerUI shows it when its type is the one asked.
    /// </summary>
    public class ButtonReference : MonoBehaviour
    {
        [SerializeField]
        protected SDK_BaseController.ButtonTypes _buttonType;

        public SDK_BaseController.ButtonTypes ButtonType { get { return _buttonType; } }
    }
}
