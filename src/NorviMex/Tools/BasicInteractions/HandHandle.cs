/*
 * When this object is selected, draws an editor gizmo of a hand mesh at this handle if the linked
 * InteractableConfig enables hand gizmos. The offset is rotated together with the mesh, so it
 * stays fixed relative to the handle.
 */
using UnityEngine;

namespace NorviMex.Tools.BasicInteractions
{
    public class HandHandle : MonoBehaviour
    {
        [Tooltip("The interactable configuration of this object.")] [SerializeField] private InteractableConfig _iConfig;
        [Tooltip("Offset of the gizmo.")] [SerializeField] private Vector3 _gizmoOffset = Vector3.zero;
        [Tooltip("Is this the handle for the right hand.")] [SerializeField] private bool _isGloveRight = false;
        [Tooltip("Color of the gizmo.")] [SerializeField] private Color _handColor = Color.red;
        [Tooltip("Mesh of the gizmo.")] [SerializeField] private Mesh _handMesh;

        void OnDrawGizmosSelected()
        {
            if (_iConfig.HandGizmos)
            {
                if (_isGloveRight == false)
                {
                    Gizmos.color = _handColor;

                    // The extra rotation orients the hand mesh relative to the handle; the right
                    // hand uses 270 instead of 90 around Y.
                    Quaternion newRotation = transform.rotation * Quaternion.Euler(-90, 90, 0);
                    Vector3 newOffset = newRotation * _gizmoOffset;

                    Gizmos.DrawMesh(_handMesh, transform.position + newOffset, newRotation, Vector3.one);
                }
                else
                {
                    Gizmos.color = _handColor;

                    Quaternion newRotation = transform.rotation * Quaternion.Euler(-90, 270, 0);
                    Vector3 newOffset = newRotation * _gizmoOffset;

                    // A scale of -1 on X mirrors the same mesh to draw the right hand.
                    Gizmos.DrawMesh(_handMesh, transform.position + newOffset, newRotation, new Vector3(-1f, 1f, 1f));
                }

            }
        }
    }
}
