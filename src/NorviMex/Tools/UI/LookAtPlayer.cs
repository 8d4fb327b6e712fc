/*
 * Waits for the SDK manager, a loaded setup and a headset transform, in that order; after that,
 * each frame turns the object toward the headset and then half a turn, so its forward points away
 * from the head.
 */
using NorviMex.Tools.VALSARIO;
using System.Collections;
using UnityEngine;

namespace NorviMex.Tools.UI
{
    public class LookAtPlayer : MonoBehaviour
    {
        protected Transform _playerHead;

        IEnumerator Start()
        {
            yield return new WaitUntil(() => VALSARIO_SDKManager.ValidInstance());
            yield return new WaitUntil(() => VALSARIO_SDKManager.instance.loadedSetup != null);
            yield return new WaitUntil(() => VALSARIO_DeviceFinder.HeadsetTransform() != null);
            _playerHead = VALSARIO_DeviceFinder.HeadsetTransform();
        }

        private void Update()
        {
            if (_playerHead != null)
            {
                transform.LookAt(_playerHead, Vector3.up);
                transform.Rotate(0, 180, 0);
            }
        }
    }
}
