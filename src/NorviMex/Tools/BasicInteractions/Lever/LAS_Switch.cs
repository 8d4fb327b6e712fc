/*
 * Toggles a switch once per use of the interactable on the same object. Each toggle plays the
 * switch's sound, shows the matching one of two display objects and reports the new state through
 * OnSwitchChanged. The used flag makes a held use count only once, and it clears when the use
 * ends.
 */
using UnityEngine;
using NorviMex.Tools.VALSARIO;

namespace NorviMex.Tools.BasicInteractions.Lever
{
    public class LAS_Switch : MonoBehaviour
    {
        public bool on;
        [SerializeField] private GameObject onGraph = null;
        [SerializeField] private GameObject offGraph = null;
        private AudioSource audioSource = null;
        private VALSARIO_InteractableObject interact;
        private bool used = false;

        public UnityEventBool OnSwitchChanged;

        // Start is called before the first frame update
        void Start()
        {
            interact = GetComponent<VALSARIO_InteractableObject>();
            audioSource = GetComponent<AudioSource>();

            // Shows the inspector's starting state and notifies listeners at startup.
            SetSwitchGraph();
        }

        // Update is called once per frame
        void Update()
        {
            // Polled every frame; the toggle happens only on the first frame of a use.
            if (interact.IsUsing())
            {
                if (!used)
                {
                    audioSource.Play();
                    on = !on;
                    SetSwitchGraph();
                    used = true;
                }
            }
            else
            {
                if (used)
                {
                    used = false;
                }
            }
        }

        /// <summary>
        /// Set the gaphical graph of the switch
        /// </summary>
        private void SetSwitchGraph()
        {
            if (on)
            {
                onGraph.SetActive(true);
                offGraph.SetActive(false);
            }
            else
            {
                onGraph.SetActive(false);
                offGraph.SetActive(true);
            }

            OnSwitchChanged?.Invoke(on);
        }
    }
}
