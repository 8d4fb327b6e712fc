/*
 * Groups the perspective views of one controller under a controller type, which ControllerUI
 * compares with the type the loaded SDK setup reports to decide whether this object stays active.
 */
using NorviMex.Tools.VALSARIO;
using System.Collections.Generic;
using UnityEngine;

namespace NorviMex.Tools.UI
{
    public class ControllerReferences : MonoBehaviour
    {
        #region Exposed fields

        /// <summary>
        /// Must equal what GetCurrentControllerType returns for this controller, or ControllerUI
        /// never activates this object.
        /// </summary>
        [SerializeField]
        protected SDK_BaseController.ControllerType         _controllerType;
        [SerializeField]
        protected List<ControllerPerspectiveReference>      _controllerPerspectiveReferences    = new List<ControllerPerspectiveReference>();

        #endregion

        #region Public custom methods

        public SDK_BaseController.ControllerType        ControllerType                                                  { get { return _controllerType; } }
        public List<ControllerPerspectiveReference>     ControllerPerspectiveReferences                                 { get { return _controllerPerspectiveReferences; } }

        #endregion
        #region Unity methods : Lifecycle

        private void Reset() { _controllerPerspectiveReferences = new List<ControllerPerspectiveReference>(GetComponentsInChildren<ControllerPerspectiveReference>()); }

        #endregion
    }
}
