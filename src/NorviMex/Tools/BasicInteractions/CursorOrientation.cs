/*
 * Turns this transform around its Y axis toward the yaw of the VR headset in each LateUpdate.
 * Awake reads the headset transform from the SDK manager's loaded setup if one exists, and the
 * LoadedSetupChanged event refreshes it later. The handler is removed on destroy when the manager
 * instance is still valid.
 */
using System;
using UnityEngine;
using NorviMex.Tools.VALSARIO;

namespace NorviMex.Tools.BasicInteractions
{
    public class CursorOrientation : MonoBehaviour
    {
        [Tooltip("Fidelity of the transform's rotation to the headset's rotation. At 1, the rotation will be the headsetTransform's rotation, at 0 it will keep its current rotation.")]
        [Range(0f, 1f)]
        public float fidelity = 1f;
        private Transform _headsetTransform;

        private void Awake()
        {
            VALSARIO_SDKManager.instance.LoadedSetupChanged += LocateRig;

            if (VALSARIO_SDKManager.ValidInstance() && VALSARIO_SDKManager.instance.loadedSetup != null)
                _headsetTransform = VALSARIO_SDKManager.instance.loadedSetup.actualHeadset.transform;
        }

        private void OnDestroy()
        {
            if (VALSARIO_SDKManager.ValidInstance())
                VALSARIO_SDKManager.instance.LoadedSetupChanged -= LocateRig;
        }

        protected void LocateRig(VALSARIO_SDKManager sender, VALSARIO_SDKManager.LoadedSetupChangeEventArgs e)
        {
            // A null setup keeps the previous headset transform.
            if (e.currentSetup == null)
                return;

            _headsetTransform = e.currentSetup.actualHeadset.transform;
        } 

        private void LateUpdate()
        {
            if (_headsetTransform != null && gameObject.activeSelf)
            {
                // DeltaAngle gives the shortest signed yaw difference. From 350 to 10 it gives 20,
                // so a fidelity of 0.5 turns 10 degrees this frame and closes half the gap on each
                // frame.
                float dif = Mathf.DeltaAngle(transform.rotation.eulerAngles.y, _headsetTransform.rotation.eulerAngles.y);
                transform.Rotate(new Vector3(0, fidelity * dif, 0));
            }
        }
    }
}
