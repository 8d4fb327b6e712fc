/*
 * Each frame, places the container at the left controller's position and rotation whenever
 * VALSARIO_DeviceFinder returns one. About every half second it also writes a frame rate into the
 * text.
 */
using NorviMex.Tools.VALSARIO;
using UnityEngine;
using UnityEngine.UI;

namespace NorviMex.Tools.UI
{
    public class StatsScreen : MonoBehaviour
    {
        public Text textUI;

        public Transform containerTransform;

        float timer;

        private void Update()
        {
            GameObject leftController = VALSARIO_DeviceFinder.GetControllerLeftHand();
            // With no left controller found, the container keeps its last pose.
            if(leftController != null)
            {
                containerTransform.SetPositionAndRotation(leftController.transform.position, leftController.transform.rotation);
            }
            
            timer += Time.deltaTime;
            if (timer > 0.5)
            {
                // Computed from the latest frame's deltaTime alone. For example, 0.0125 s shows as
                // 80 fps.
                textUI.text = (1 / Time.deltaTime).ToString() + " fps";
                timer = 0f;
            }
        }
    }
}
