/*
 * Drives the left and right hand objects from events. An animation-update event fires an Animator
 * trigger named after the requested pose. A gloves-update event swaps the material and/or shared
 * mesh of each hand's SkinnedMeshRenderer. Listeners are registered in Awake, but the renderer and
 * animator references are only resolved in Start, so the handlers depend on Start having run. One
 * OnGlovesUpdate reaches two handlers: one acts on its material, the other on its mesh, and each
 * ignores the event when its own field is unset.
 */
using UnityEngine;
using NorviMex.Tools.Core.Event;

namespace NorviMex.Tools.BasicInteractions {
    public class ControllerHand : MonoBehaviour
    {
        /// <summary>
        /// Chooses which hand's Animator SetAnimation drives.
        /// </summary>
        public enum Hand { LEFT, RIGHT }

        /// <summary>
        /// SetAnimation uses these member names as Animator trigger names through ToString, so
        /// renaming a member also requires renaming the matching trigger in the Animator
        /// controller.
        /// </summary>
        public enum AnimationPose { Idle , Touch , Grab , GrabSmall , GrabBig , GrabTiny}

        /// <summary>
        /// Selects whether a material or mesh swap goes to one hand or to both.
        /// </summary>
        public enum TypeSwap { RIGHT , LEFT , BOTH}

        [Tooltip("The right hand object.")]
        public GameObject rightHand;

        [Tooltip("The left hand object.")]
        public GameObject leftHand;

        /// <summary>
        /// Found under the hand objects in Start; they stay null if no renderer is found.
        /// </summary>
        SkinnedMeshRenderer _rightMesh;
        SkinnedMeshRenderer _leftMesh;

        /// <summary>
        /// Read from the hand objects themselves in Start, not from their children.
        /// </summary>
        Animator _rightAnim;
        Animator _leftAnim;

        void Awake()
        {
            Get.Event.AddListener(new OnAnimationUpdate(), SetAnimation);
            // Both gloves handlers listen to the same event type, so a single OnGlovesUpdate can
            // carry a material change and a mesh change together.
            Get.Event.AddListener(new OnGlovesUpdate(), ChangeHandsMaterial);
            Get.Event.AddListener(new OnGlovesUpdate(), ChangeHandMesh);
        }

        void OnDestroy()
        {
            // Listeners are only removed while the event manager reports that it is instantiated.
            if (EventManager.IsInstanciated)
            {
                Get.Event.RemoveListener(new OnAnimationUpdate(), SetAnimation);
                Get.Event.RemoveListener(new OnGlovesUpdate(), ChangeHandsMaterial);
                Get.Event.RemoveListener(new OnGlovesUpdate(), ChangeHandMesh);
            }
        }

        // Assign variables for the hand mesh and animators
        // Print errors if they are not found
        void Start()
        {
            // GetComponentInChildren checks the object itself first and then its children,
            // skipping inactive ones; the first renderer found is used.
            _rightMesh = rightHand.GetComponentInChildren<SkinnedMeshRenderer>();

            // A missing component is only logged and Start carries on, leaving that field null.
            if(_rightMesh == null)
            {
                Debug.LogError("No SkinnedMeshRenderer in " + rightHand.name);
            }

            _leftMesh = leftHand.GetComponentInChildren<SkinnedMeshRenderer>();
            if(_leftMesh == null)
            {
                Debug.LogError("No SkinnedMeshRenderer in " + leftHand.name);
            }

            _rightAnim = rightHand.GetComponent<Animator>();
            if(_rightAnim == null)
            {
                Debug.LogError("No Animator on " + rightHand.name);
            }

            _leftAnim = leftHand.GetComponent<Animator>();
            if(_leftAnim == null)
            {
                Debug.LogError("No Animator on " + leftHand.name);
            }
        }

        private void ChangeHandsMaterial(OnGlovesUpdate glovesEvent)
        {
                // A Unity object converts to false when it is null or destroyed. A mesh-only event
                // therefore returns here and leaves the material untouched.
                if (!glovesEvent.material)
                {
                return; 
                }

                // For example, BOTH puts the same material instance on the left renderer and then
                // on the right one.
                switch (glovesEvent.swapMaterial)
                {
                case TypeSwap.LEFT:
                    SwapMaterial(_leftMesh, glovesEvent.material);
                    break;
                case TypeSwap.RIGHT:
                    SwapMaterial(_rightMesh, glovesEvent.material);
                    break;
                case TypeSwap.BOTH:
                    SwapMaterial(_leftMesh, glovesEvent.material);
                    SwapMaterial(_rightMesh, glovesEvent.material);
                    break;
                default:
                    // This branch can only be reached by an integer cast to TypeSwap that matches
                    // no member.
                    Debug.Log(string.Format("Unvalid value for TypeSwap : {0}", glovesEvent.swapMaterial));
                    break;
                }
        }

        private void ChangeHandMesh(OnGlovesUpdate glovesEvent)
        {
            // A material-only event returns here, so the current mesh is kept.
            if (!glovesEvent.mesh)
            {
                return;
            }

            switch (glovesEvent.swapMesh)
            {
                case TypeSwap.LEFT:
                    SwapMesh(_leftMesh, glovesEvent.mesh);
                    break;
                case TypeSwap.RIGHT:
                    SwapMesh(_rightMesh, glovesEvent.mesh);
                    break;
                case TypeSwap.BOTH:
                    SwapMesh(_leftMesh, glovesEvent.mesh);
                    SwapMesh(_rightMesh, glovesEvent.mesh);
                    break;
                default:
                    Debug.Log(string.Format("Unvalid value for TypeSwap : {0}", glovesEvent.swapMesh));
                    break;
            }
        }

        /// <summary>
        /// A null renderer is only logged, so in the BOTH case the other hand is still updated.
        /// </summary>
        private void SwapMaterial(SkinnedMeshRenderer skinMeshRenderer, Material newMaterial)
        {
            if (skinMeshRenderer)
            {
                skinMeshRenderer.material = newMaterial;
            }
            else
            {
                Debug.Log("SkinMeshRenderer missing in the hands");
            }
        }

        private void SwapMesh(SkinnedMeshRenderer skinMeshRenderer, Mesh newMesh)
        {
            if (skinMeshRenderer)
            {
                // The renderer keeps its existing bones, so the new mesh must be rigged against
                // the same bone layout.
                skinMeshRenderer.sharedMesh = newMesh;
            }
            else
            {
                Debug.Log("SkinMeshRenderer missing in the hands");
            }
        }

        /// <summary>
        /// For example, pose Grab on Hand.LEFT calls SetTrigger("Grab") on the left Animator. The
        /// Animator is used directly, so Start must have found it.
        /// </summary>
        public void SetAnimation(OnAnimationUpdate animEvent)
        {
            switch (animEvent.hand)
            {
                // if the event is set for the left hand
                case Hand.LEFT:
                    _leftAnim.SetTrigger(animEvent.animationPose.ToString());
                    break;

                // if the event is set for the right hand
                case Hand.RIGHT:
                    _rightAnim.SetTrigger(animEvent.animationPose.ToString());
                    break;

                // if the event is wrongly sent
                default:
                    Debug.Log(string.Format("Unvalid value for Hand : {0}", animEvent.hand));
                    break;
            }
        }
    }
}
