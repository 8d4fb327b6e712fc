/*
 * Marks one view of a controller, holding its image object and its button markers; ControllerUI
 * shows only the marker whose type matches the chosen button and hides this whole view when none
 * matches.
 */
using System.Collections.Generic;
using UnityEngine;

namespace NorviMex.Tools.UI
{
    public class ControllerPerspectiveReference : MonoBehaviour
    {
        #region Exposed fields

        [SerializeField]
        protected GameObject                _controllerImageGO;
        [SerializeField]
        protected List<ButtonReference>     _buttonReferences   = new List<ButtonReference>();

        #endregion

        #region Public custom methods

        public GameObject               ControllerImageGO                   { get { return _controllerImageGO; } }
        public List<ButtonReference>    ButtonReferences                    { get { return _buttonReferences; } }

        #endregion

        #region Unity methods : Lifecycle

        /// <summary>
        /// Editor Reset refills the list from this object and its children, and Unity's default
        /// search skips inactive ones.
        /// </summary>
        private void Reset() { _buttonReferences = new List<ButtonReference>(GetComponentsInChildren<ButtonReference>()); }

        #endregion
    }
}
