/*
 * Turns a grabbed handle's rotation about its local z axis into a knob rotation and a value. While
 * the handle is grabbed, each frame sets the knob base to the handle's z angle minus the angle
 * captured in Start, and value is that difference divided by 360. When the handle is released, its
 * position is pinned to the position captured in Start. OnKnobGrabbed fires only when the grab
 * state changes.
 */
using UnityEngine;
using NorviMex.Tools.VALSARIO;

namespace NorviMex.Tools.BasicInteractions.Lever
{
    public class LAS_Knob : MonoBehaviour
    {
        [Tooltip("The value of the knob, from 0 to 1")]
        public float value = 0;

        [SerializeField] private VALSARIO_InteractableObject grabZone = null;
        [SerializeField] private GameObject knobBase = null;

        private Vector3 startGrabRot = Vector3.zero;
        private Vector3 startGrabPos = Vector3.zero;

        private bool grabbed = false;

        public UnityEventBool OnKnobGrabbed;

        // Start is called before the first frame update
        void Start()
        {
            // The start angle and position are the references for every later frame.
            startGrabRot = grabZone.transform.localRotation.eulerAngles;
            startGrabPos = grabZone.transform.localPosition;
        }

        // Update is called once per frame
        void Update()
        {
            if (grabZone.IsGrabbed())
            {
                Vector3 newGrabRot = grabZone.transform.localRotation.eulerAngles;
                newGrabRot.Set(0, 0, newGrabRot.z);
                Debug.Log(newGrabRot.z - startGrabRot.z);
                knobBase.transform.localRotation = Quaternion.Euler(new Vector3(0, 0, newGrabRot.z - startGrabRot.z));
                // Example: a start z of 10 and a current z of 100 give a 90 degree turn and a
                // value of 0.25.
                value = (newGrabRot.z - startGrabRot.z) / 360;

                // The grabbed flag turns the per-frame check into a single event when the grab
                // begins.
                if (grabbed != true)
                {
                    grabbed = true;
                    OnKnobGrabbed?.Invoke(grabbed);
                }
            }
            else
            {
                //Position only property
                grabZone.transform.localPosition = startGrabPos;
                if (grabbed == true)
                {
                    grabbed = false;
                    OnKnobGrabbed?.Invoke(grabbed);
                }
            }
        }
    }
}
