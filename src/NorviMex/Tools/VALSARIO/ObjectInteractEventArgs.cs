using UnityEngine;

namespace NorviMex.Tools.VALSARIO
{
    public delegate void ObjectInteractEventHandler(object sender, ObjectInteractEventArgs e);

    /// <summary>
    /// A controller's interaction with an object: the object it near touches, touches, grabs or uses.
    /// </summary>
    public struct ObjectInteractEventArgs
    {
        public GameObject target;
    }
}
