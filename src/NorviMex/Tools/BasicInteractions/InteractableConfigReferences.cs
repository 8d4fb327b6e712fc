/*
 * Gives an interactable's configuration access to the prefab's parts: the awake and sleeping
 * objects, the tooltip and its text, the interactable and its haptics, and the configuration data.
 * It has no behaviour of its own.
 */
using NorviMex.Tools.VALSARIO;
using UnityEngine;
using UnityEngine.UI;

namespace NorviMex.Tools.BasicInteractions
{
    /// <summary>
    /// The parts of an interactable prefab that its InteractableConfig sets up.
    /// </summary>
    public class InteractableConfigReferences : MonoBehaviour
    {
        [Tooltip("The object shown while the interactable is awake.")]
        public GameObject GrabbableObject;
        [Tooltip("The object shown while the interactable is sleeping.")]
        public GameObject SleepingObject;
        [Tooltip("The tooltip shown while the interactable is touched.")]
        public GameObject TooltipContainer;
        [Tooltip("The text of the tooltip.")]
        public Text ContentText;
        public VALSARIO_InteractableObject VALSARIOInteractable;
        [Tooltip("The haptics that take the configuration's values.")]
        public VALSARIO_InteractHaptics InteractableHaptics;
        public InteractableConfigData InteractableConfigData;
    }
}
