/*
 * Moves a slider knob along its local z axis to follow a grabbed handle and stops it at two end
 * markers. The knob's position is mapped to a value between -0.5 and 0.5. When the handle is
 * released, it is moved back onto the knob.
 */
using UnityEngine;
using NorviMex.Tools.VALSARIO;

namespace NorviMex.Tools.BasicInteractions.Lever
{
    public class LAS_Slider : MonoBehaviour
    {
        [Tooltip("The value of the slider, from -0.5 to 0.5")]
        public float value = 0;
        [Tooltip("Prevent the slider from moving")]
        public bool blocked = false;

        [SerializeField] private GameObject knob = null;
        [SerializeField] private VALSARIO_InteractableObject grabZone = null;
        [SerializeField] private Transform topStop = null;
        [SerializeField] private Transform bottomStop = null;


        // Start is called before the first frame update
        void Start()
        {

        }

        // Update is called once per frame
        void Update()
        {
            if (grabZone.IsGrabbed())
            {
                // While blocked, the knob and its value stay put even if the handle moves.
                if (!blocked)
                {
                    Vector3 position = knob.transform.localPosition;
                    position.z = grabZone.transform.localPosition.z;
                    knob.transform.localPosition = position;

                    // Past a stop, the knob takes the stop's whole local position, not only its z.
                    if (knob.transform.localPosition.z > topStop.localPosition.z)
                    {
                        knob.transform.localPosition = topStop.localPosition;
                    }
                    else if (knob.transform.localPosition.z < bottomStop.localPosition.z)
                    {
                        knob.transform.localPosition = bottomStop.localPosition;
                    }

                    // Example: a bottom stop at z 0, a top stop at z 1 and the knob at 0.75 give a
                    // value of 0.25.
                    value = (knob.transform.localPosition.z - bottomStop.localPosition.z) / (topStop.localPosition.z - bottomStop.localPosition.z) - 0.5f;
                }
            }
            else
            {
                grabZone.transform.position = knob.transform.position;
            }
        }
    }
}
