/*
 * Keeps an interactable object bound to a snap zone. On Start it force-snaps the object into
 * startingSnapDropZone. It then records each zone the object enters, and after every release it
 * snaps the object back into the most recently entered zone unless the object is held again.
 * SetDropZone writes _currentSnapDropZone and the release coroutine reads it. None of this wiring
 * happens when either the starting zone or the interactable component is missing.
 */
using NorviMex.Tools.VALSARIO;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace NorviMex.Tools.BasicInteractions
{
    /// <summary>
    /// This script snap the object to a snap zone and only accept a different snap zone if the used before was the original zone.
    /// </summary>
    public class SwapSnapDropZone : MonoBehaviour {
        [Tooltip("The snap zone where the InteractableObject starts on.")]
        [SerializeField]
        protected VALSARIO_SnapDropZone startingSnapDropZone;

        protected VALSARIO_InteractableObject _interactableObject;
        protected VALSARIO_SnapDropZone _currentSnapDropZone;

        protected void Start()
        {
            _interactableObject = GetComponent<VALSARIO_InteractableObject>();
            _currentSnapDropZone = startingSnapDropZone;

            if (startingSnapDropZone != null && _interactableObject != null)
            {
                _interactableObject.InteractableObjectEnteredSnapDropZone += SetDropZone;
                _interactableObject.InteractableObjectUngrabbed += SnapToDefaultZone;
                _currentSnapDropZone.ForceSnap(gameObject);
            }
        }

        /// <summary>
        /// On the first enable this runs before Start, while _interactableObject is still null, so
        /// the handlers are not added twice. Later re-enables re-add what OnDisable removed.
        /// </summary>
        protected void OnEnable()
        {
            if (startingSnapDropZone != null && _interactableObject != null)
            {
                _interactableObject.InteractableObjectEnteredSnapDropZone += SetDropZone;
                _interactableObject.InteractableObjectUngrabbed += SnapToDefaultZone;
            }
        }

        protected void OnDisable()
        {
            if (startingSnapDropZone != null && _interactableObject != null)
            {
                _interactableObject.InteractableObjectEnteredSnapDropZone -= SetDropZone;
                _interactableObject.InteractableObjectUngrabbed -= SnapToDefaultZone;
            }
        }

        protected void SnapToDefaultZone(object sender, InteractableObjectEventArgs e)
        {
            StartCoroutine(CheckSwapGrabCoroutine());
        }

        protected IEnumerator CheckSwapGrabCoroutine()
        {
            // Waiting until the end of the frame lets a grab later in the same frame show up in
            // IsGrabbed, so the object is not pulled back into the zone while it is held.
            yield return new WaitForEndOfFrame();

            if (!_interactableObject.IsGrabbed())
            {
                _currentSnapDropZone.ForceSnap(this.gameObject);
            }

        }

        protected void SetDropZone(object sender, InteractableObjectEventArgs e)
        {
            // The zone comes from the interacting object of the enter event, so the last zone
            // entered is the one used on the next release, whichever zone that was.
            _currentSnapDropZone = e.interactingObject.GetComponent<VALSARIO_SnapDropZone>();
        }
    }
}
