/*
 * Manages the left and right hand rigs. Each side's HandReferences switches between hand and
 * controller display and holds the instantiated hand prefab, its HandPoser, its ModifierController
 * and an AudioSource. Public methods take a HandSide and route through CallMethodOnHands to
 * per-side protected overloads. ModifyAll applies a HandData in a set order: base prefab, then
 * modifiers, then pose, then sound, so that modifiers and pose land on the newly instantiated
 * hand. The controller registers with HandsManager in Awake and unregisters in OnDestroy, and swap
 * sounds stay silent until Start has run.
 */
using System.Collections.Generic;
using UnityEngine;
using BNG;

namespace NorviMex.Tools.Hands
{
    public class HandsController : MonoBehaviour
    {
        /// <summary>
        /// handRoot, controllerRoot and audioSource are set in the inspector; the instance fields
        /// below are filled in by ModifyHandBase.
        /// </summary>
        [System.Serializable]
        public class HandReferences
        {
            public GameObject handRoot;
            public GameObject controllerRoot;
            public AudioSource audioSource;
            // Instanced object information
            public GameObject currentlyInstancedHand;
            public GameObject currentlyInstancedHandPrefab;
            /// <summary>
            /// Written by Show and not read anywhere else in this class.
            /// </summary>
            public ShowEnum currentlyShowing;
            public AdditionalHandInfo additionalInfo;
            public ModifierController modifierController;
            public HandPoser handPoser;
        }

        [SerializeField]
        protected HandReferences _leftHandReferences;
        [SerializeField]
        protected HandReferences _rightHandReferences;

        [Tooltip("Allow the swap sound to be played even at the start of the script. Should never be true but who knows.")]
        [SerializeField]
        protected bool _allowSoundOnSwapAtStart;

        protected int _identifier = -1;
        /// <summary>
        /// Set in Start; PlayAudio checks it so that swaps applied during Awake make no sound.
        /// </summary>
        protected bool _startDone;

        public int Identifier { get { return _identifier; } }

        public HandReferences LeftHandReferences { get { return _leftHandReferences; } }
        public HandReferences RightHandReferences { get { return _rightHandReferences; } }

        void Awake()
        {
            // Both rigs start in controller mode. Show calls SetActive on both roots, so handRoot
            // and controllerRoot must be assigned for each side.
            Show(ShowEnum.Controller, HandSide.Both);

            HandsManager.AddHandsController(this);
        }

        void Start()
        {
            _startDone = true;
        }

        void OnDestroy()
        {
            HandsManager.RemoveHandsController(this);
        }

        /// <summary>
        /// Returns -1 when the current hand has no AdditionalHandInfo, for example before any base
        /// prefab has been instantiated.
        /// </summary>
        public int GetLeftHandID()
        {
            if (_leftHandReferences.additionalInfo != null)
            {
                return _leftHandReferences.additionalInfo.ID;
            }

            return -1;
        }

        public int GetRightHandID()
        {
            if (_rightHandReferences.additionalInfo != null)
            {
                return _rightHandReferences.additionalInfo.ID;
            }

            return -1;
        }

        /// <summary>
        /// A null pair is ignored; otherwise leftData goes only to the left side and rightData only
        /// to the right side.
        /// </summary>
        public void ModifyAll(HandPairData data)
        {
            if (data == null)
            {
                return;
            }

            ModifyAll(data.leftData, HandSide.Left);
            ModifyAll(data.rightData, HandSide.Right);
        }

        public void ModifyAll(HandDataSO dataSO, HandSide handSide = HandSide.Both)
        {
            if (dataSO == null)
            {
                return;
            }

            ModifyAll(dataSO.data, handSide);
        }

        /// <summary>
        /// The base prefab is swapped first so that the modifier and pose steps reach the new
        /// instance's ModifierController and HandPoser.
        /// </summary>
        public void ModifyAll(HandData data, HandSide handSide = HandSide.Both)
        {
            if (data.basePrefab != null)
            {
                ModifyHandBase(data.basePrefab, handSide);
            }

            // The call happens when either list is non-empty; for example, a remove-only change
            // still reaches ModifyModifiers.
            if ((data.modifiersToAdd != null && data.modifiersToAdd.Count > 0) || (data.modifiersToRemove != null && data.modifiersToRemove.Count > 0))
            {
                ModifyModifiers(data.modifiersToAdd, data.modifiersToRemove, handSide);
            }

            if (data.handPose != null)
            {
                ModifyHandPose(data.handPose, handSide);
            }

            if (data.soundOnSwap != null)
            {
                PlayAudio(data.soundOnSwap, handSide);
            }
        }

        /*
         * Hand's functions
         */
        public void Show(ShowEnum show, HandSide handSide = HandSide.Both)
        {
            CallMethodOnHands((HandReferences handReferences) => Show(handReferences, show), handSide);
        }

        public void ModifyHandBase(GameObject newHandBasePrefab, HandSide handSide = HandSide.Both)
        {
            CallMethodOnHands((HandReferences handReferences) => ModifyHandBase(handReferences, newHandBasePrefab), handSide);
        }

        public void ModifyModifiers(
            List<Modifier> modifiersToAdd,
            List<Modifier> modifiersToRemove,
            HandSide handSide = HandSide.Both)
        {
            CallMethodOnHands((HandReferences handReferences) => ModifyModifiers(handReferences, modifiersToAdd, modifiersToRemove), handSide);
        }

        public void ModifyHandPose(HandPose newHandPose, HandSide handSide = HandSide.Both)
        {
            CallMethodOnHands((HandReferences handReferences) => ModifyHandPose(handReferences, newHandPose), handSide);
        }

        public void PlayAudio(AudioClip audioClip, HandSide handSide  = HandSide.Both)
        {
            CallMethodOnHands((HandReferences handReferences) => PlayAudio(handReferences, audioClip), handSide);
        }

        /*
         * Protected functions
         */
        protected void CallMethodOnHands(System.Action<HandReferences> function, HandSide handSide)
        {
            // With Both, the left side is handled before the right side.
            switch (handSide)
            {
                case HandSide.Both:
                    function?.Invoke(_leftHandReferences);
                    function?.Invoke(_rightHandReferences);
                    break;
                case HandSide.Left:
                    function?.Invoke(_leftHandReferences);
                    break;
                case HandSide.Right:
                    function?.Invoke(_rightHandReferences);
                    break;
                default:
                    // Only an integer cast to HandSide that matches no member reaches this branch.
                    Debug.LogError("Unvalid argument for HandSide enum : " + (int)handSide, this);
                    break;
            }
        }

        /// <summary>
        /// Any ShowEnum other than Hand or Controller deactivates both roots.
        /// </summary>
        protected void Show(HandReferences handReferences, ShowEnum show)
        {
            handReferences.currentlyShowing = show;
            handReferences.handRoot.SetActive(show == ShowEnum.Hand);
            handReferences.controllerRoot.SetActive(show == ShowEnum.Controller);
        }

        protected void ModifyHandBase(HandReferences handReferences, GameObject newHandBasePrefab)
        {
            // Passing the prefab that is already instanced does nothing, so the current instance
            // and its state are kept.
            if (newHandBasePrefab == null || handReferences.currentlyInstancedHandPrefab == newHandBasePrefab)
            {
                return;
            }

            // The pose and modifiers are captured before the old instance is destroyed, so they
            // can be carried over to the new one.
            HandPose currentPose = null;
            if (handReferences.handPoser != null)
            {
                currentPose = handReferences.handPoser.CurrentPose;
            }

            List<Modifier> currentModifiers = null;
            if (handReferences.modifierController != null)
            {
                currentModifiers = handReferences.modifierController.GetModifiers();
            }

            if (handReferences.currentlyInstancedHand != null)
            {
                // Destroy takes effect at the end of the frame, so the old and new instances exist
                // side by side until then.
                Destroy(handReferences.currentlyInstancedHand);
            }

            handReferences.currentlyInstancedHandPrefab = newHandBasePrefab;
            // The new hand is parented to handRoot, or to this object if handRoot is null. Passing
            // false keeps the prefab's local position, rotation and scale relative to that parent.
            handReferences.currentlyInstancedHand = Instantiate(
                newHandBasePrefab,
                handReferences.handRoot != null ? handReferences.handRoot.transform : transform,
                false);

            handReferences.additionalInfo = handReferences.currentlyInstancedHand.GetComponent<AdditionalHandInfo>();

            // Only the right side is mirrored, and only when its prefab carries AdditionalHandInfo
            // with the flag set.
            if (handReferences == _rightHandReferences && handReferences.additionalInfo != null && handReferences.additionalInfo.InverseXScaleForRightHand)
            {
                Vector3 scale = handReferences.currentlyInstancedHand.transform.localScale;
                scale.x *= -1;
                handReferences.currentlyInstancedHand.transform.localScale = scale;
            }

            // The search includes inactive objects because handRoot is inactive while the
            // controller is shown, and a default search would then find nothing.
            handReferences.handPoser = handReferences.currentlyInstancedHand.GetComponentInChildren<HandPoser>(true);
            if (handReferences.handPoser != null && currentPose != null)
            {
                // The pose captured from the old instance is applied to the new poser and stored
                // as its current pose.
                handReferences.handPoser.UpdateHandPose(currentPose, false);
                handReferences.handPoser.CurrentPose = currentPose;
            }

            handReferences.modifierController = handReferences.currentlyInstancedHand.GetComponentInChildren<ModifierController>(true);
            if (handReferences.modifierController != null && currentModifiers != null)
            {
                // Carries the old instance's modifiers over to the new one.
                handReferences.modifierController.AddModifiers(currentModifiers, true);
            }
        }

        protected void ModifyModifiers(
            HandReferences handReferences,
            List<Modifier> modifiersToAdd,
            List<Modifier> modifiersToRemove)
        {
            // When the current hand has no ModifierController, the change is dropped and not kept
            // for later.
            if (handReferences.modifierController == null)
            {
                return;
            }

            // Removals run before additions, then ApplyModifiers is called once for both.
            if (modifiersToRemove != null && modifiersToRemove.Count > 0)
            {
                handReferences.modifierController.RemoveModifiers(modifiersToRemove, false);
            }

            if (modifiersToAdd != null && modifiersToAdd.Count > 0)
            {
                handReferences.modifierController.AddModifiers(modifiersToAdd, false);
            }

            handReferences.modifierController.ApplyModifiers();
        }

        /// <summary>
        /// Only assigns CurrentPose; unlike ModifyHandBase, it does not call UpdateHandPose.
        /// </summary>
        protected void ModifyHandPose(HandReferences handReferences, HandPose newHandPose)
        {
            if (newHandPose != null && handReferences.handPoser != null)
            {
                handReferences.handPoser.CurrentPose = newHandPose;
            }
        }

        protected void PlayAudio(HandReferences handReferences, AudioClip audioClip)
        {
            if (audioClip != null)
            {
                // For example, a ModifyAll sent from another object's Awake plays no sound unless
                // _allowSoundOnSwapAtStart is true.
                if (_startDone || _allowSoundOnSwapAtStart)
                {   
                    if (handReferences.audioSource != null)
                    {
                        // PlayOneShot does not stop clips already playing, so rapid swaps overlap.
                        handReferences.audioSource.PlayOneShot(audioClip);
                    }
                }
            }
        }
    }
}
