/*
 * Stores, as a Unity asset made from the Create menu, how interactables look and rumble: an
 * outline color, a snap zone highlight color, and a strength, duration and interval for haptics on
 * touch, grab and use. The values are plain public fields, so components holding the asset read
 * them directly and share any edit.
 */
using NorviMex.Tools.VALSARIO;
using UnityEngine;
using IRTKDT = NorviMex.Tools.VALSARIO.VALSARIO_DataTransfer;

namespace NorviMex.Tools.BasicInteractions
{
    /// <summary>
    /// Scritpable object to hold custom configs for the interactables
    /// </summary>
    [CreateAssetMenu(fileName = "ConfigurationInteractable", menuName = "ConfigurationInteractable")]
    public class InteractableConfigData : ScriptableObject
    {
        [Header("Outline")]
        [Tooltip("The color of the outline when the interactable is touched.")]
        public Color outlineTouchColor;
        [Header("Snap zone")]
        [Tooltip("The color of the highlight of the snap zone.")]
        public Color snapZoneColor;

        /// <summary>
        /// The order values make the general Haptics header draw above the Haptics On Touch header
        /// on the same field.
        /// </summary>
        [Header("Haptics", order = 0)]
        [Header("Haptics On Touch", order = 1)]
        [Tooltip("Denotes how strong the rumble in the controller will be on touch.")]
        [Range(0f, 1f)]
        public float strengthOnTouch = 0.2f;
        [Tooltip("Denotes how long the rumble in the controller will last on touch.")]
        public float durationOnTouch = 0.1f;
        [Tooltip("Denotes interval betweens rumble in the controller on touch.")]
        public float intervalOnTouch = 0.005f;

        [Header("Haptics On Grab")]
        [Tooltip("Denotes how strong the rumble in the controller will be on grab.")]
        [Range(0f, 1f)]
        public float strengthOnGrab = 1f;
        [Tooltip("Denotes how long the rumble in the controller will last on grab.")]
        public float durationOnGrab = 0.1f;
        [Tooltip("Denotes interval betweens rumble in the controller on grab.")]
        public float intervalOnGrab = 0.01f;

        [Header("Haptics On Use")]
        [Tooltip("Denotes how strong the rumble in the controller will be on use.")]
        [Range(0f, 1f)]
        public float strengthOnUse;
        [Tooltip("Denotes how long the rumble in the controller will last on use.")]
        public float durationOnUse;
        [Tooltip("Denotes interval betweens rumble in the controller on use.")]
        public float intervalOnUse = 0.05f;
    }

}
