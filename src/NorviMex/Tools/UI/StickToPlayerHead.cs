/*
 * Makes this object follow the headset's position and forward direction, stepping once per call in
 * the chosen Unity update stage; OnEnable snaps it there at once by using factors of 1.
 */
using NorviMex.Tools.VALSARIO;
using UnityEngine;
namespace NorviMex.Tools.UI
{
    public class StickToPlayerHead : MonoBehaviour
    {
        public enum UpdateStage { Update, FixedUpdate, LateUpdate}
        [SerializeField]
        protected float _positionSpeed = 1;
        [SerializeField]
        protected float _rotationSpeed = 0.05f;
        [SerializeField]
        protected UpdateStage _updateStage;

        private void OnEnable()
        {
            LookAt(1, 1);
        }
        void Update()
        {
            if (_updateStage == UpdateStage.Update)
            {
                LookAt(_positionSpeed, _rotationSpeed);
            }
        }

        private void FixedUpdate()
        {
            if (_updateStage == UpdateStage.FixedUpdate)
            {
                LookAt(_positionSpeed, _rotationSpeed);
            }
        }

        private void LateUpdate()
        {
            if (_updateStage == UpdateStage.LateUpdate)
            {
                LookAt(_positionSpeed, _rotationSpeed);
            }
        }

        private void LookAt(float positionSpeed, float rotationSpeed)
        {
            Transform headTransform = VALSARIO_SDK_Bridge.GetHeadset();
            if (headTransform != null)
            {
                // Both speeds are Lerp fractions per call, so 0.05 closes 5% of the remaining gap
                // each time and 1 copies the headset exactly; in FixedUpdate the same value acts
                // at the physics rate.
                transform.forward = Vector3.Lerp(transform.forward, headTransform.forward, rotationSpeed);
                transform.position = Vector3.Lerp(transform.position, headTransform.position, positionSpeed);
            }
        }
    }
}
