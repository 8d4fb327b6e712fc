/*
 * Makes an interactable behave as a push button. The down state is shown by swapping two display
 * objects, reported through OnButtonDown and marked by a sound. Start makes the interactable
 * non-grabbable and usable only in the use mode, then applies the start state. The base class's
 * used or touched handlers toggle the state, depending on the mode. The matching release handler
 * forces the button up when autoUpOnRelease is set. Every state change, including the first one in
 * Start, goes through SetButtonDown.
 */
using UnityEngine;
using NorviMex.Tools.VALSARIO;
using NorviMex.Tools.BasicInteractions.TriggerSystem;

namespace NorviMex.Tools.BasicInteractions.Lever
{
    public class  LAS_Button : InteractableAbstract
    {
        public bool isDownOnStart = false;
        public bool autoUpOnRelease = false;
        /// <summary>
        /// Selects which pair of handlers drives the button; the other pair ignores input.
        /// </summary>
        public State state = State.SwitchOnUsed;
        public UnityEventBool OnButtonDown;

        [SerializeField] protected GameObject upGraph = null;
        [SerializeField] protected GameObject downGraph = null;

        [SerializeField] protected Renderer upRenderer = null;
        [SerializeField] protected Renderer downRenderer = null;

        public enum State
        {
            SwitchOnUsed,
            SwitchOnTouched
        }

        protected bool down = false;
        protected AudioSource audioSource = null;

        /// <summary>
        /// Editor hook that always overwrites both renderers with the ones found on the two display
        /// objects.
        /// </summary>
        private void OnValidate()
        {
            upRenderer = upGraph?.GetComponent<Renderer>();
            downRenderer = downGraph?.GetComponent<Renderer>();
        }

        protected virtual void Start()
        {
            interactable.isGrabbable = false;

            if (state == State.SwitchOnUsed)
            {
                interactable.isUsable = true;
            }
            else if (state == State.SwitchOnTouched)
            {
                interactable.isUsable = false;
            }

            interactable.holdButtonToUse = true;

            audioSource = GetComponent<AudioSource>();

            SetButtonDown(isDownOnStart);
        }

        /// <summary>
        /// Force the button to be up or down
        /// </summary>
        /// <param name="value"> Should the button be down or up </param>
        public void SetButtonDown(bool value)
        {
            down = value;

            downGraph.SetActive(down);
            upGraph.SetActive(!down);

            // Raised even when the value is unchanged, so setting the current state still notifies
            // listeners and plays the sound.
            OnButtonDown?.Invoke(down);

            if(audioSource)
            {
                if (down)
                {
                    // Pitch separates the two sounds: 1 for pressing down and 0.9 for coming up.
                    audioSource.pitch = 1f;
                }
                else
                {
                    audioSource.pitch = 0.9f;
                }

                audioSource.Play();
            }
        }

        protected override void ObjectUsed(object sender, Tools.VALSARIO.InteractableObjectEventArgs e)
        {
            if (state == State.SwitchOnUsed)
            {
                // Each use flips the state, so with autoUpOnRelease off the button stays down
                // until the next use.
                SetButtonDown(!down);
            }
        }

        protected override void ObjectUnused(object sender, Tools.VALSARIO.InteractableObjectEventArgs e)
        {
            if (state == State.SwitchOnUsed && autoUpOnRelease)
            {
                SetButtonDown(false);
            }
        }

        protected override void ObjectTouched(object sender, Tools.VALSARIO.InteractableObjectEventArgs e)
        {
            if (state == State.SwitchOnTouched)
            {
                SetButtonDown(!down);
            }
        }

        protected override void ObjectUntouched(object sender, Tools.VALSARIO.InteractableObjectEventArgs e)
        {
            if (state == State.SwitchOnTouched && autoUpOnRelease)
            {
                SetButtonDown(false);
            }
        }
    }
}
