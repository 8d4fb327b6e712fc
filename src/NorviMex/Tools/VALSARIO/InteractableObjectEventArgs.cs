using UnityEngine;

namespace NorviMex.Tools.VALSARIO
{
    public delegate void InteractableObjectEventHandler(object sender, InteractableObjectEventArgs e);

    /// <summary>
    /// An interaction with an interactable object: the controller that touches, grabs, uses or presses it, or the
    /// snap drop zone it enters or leaves.
    /// </summary>
    public struct InteractableObjectEventArgs
    {
        public GameObject interactingObject;
    }
}
