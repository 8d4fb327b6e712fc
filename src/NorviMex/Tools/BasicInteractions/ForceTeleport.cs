/*
 * Passes teleport requests to TeleportationUtils' head-centred calls. This can happen in Start, to
 * this object's transform, or on demand through the public overloads. If Start finds no loaded
 * setup yet, it listens to LoadedSetupChanged and teleports on the first non-null setup. It
 * unsubscribes at once, so that path runs a single time. The overloads that take a time argument
 * use the fading variant.
 */
using UnityEngine;
using NorviMex.Tools.VALSARIO;

namespace NorviMex.Tools.BasicInteractions
{
    public class ForceTeleport : MonoBehaviour
    {
        [SerializeField] protected bool _teleportAtStart = false;

        private void Start()
        {
            if (_teleportAtStart)
            {
                if (VALSARIO_SDKManager.instance.loadedSetup != null)
                {
                    Teleport();
                }
                else
                {
                    VALSARIO_SDKManager.instance.LoadedSetupChanged += OnLoadedSetupChanged;
                }
            }
        }

        private void OnDestroy()
        {
            // Removing a handler that was never added has no effect, so this runs whether or not
            // Start subscribed.
            if (VALSARIO_SDKManager.ValidInstance())
                VALSARIO_SDKManager.instance.LoadedSetupChanged -= OnLoadedSetupChanged;
        }

        protected void OnLoadedSetupChanged(VALSARIO_SDKManager sender, VALSARIO_SDKManager.LoadedSetupChangeEventArgs e)
        {
            if (e.currentSetup != null)
            {
                // Unsubscribes before teleporting so that a later setup change does not move the
                // player again.
                VALSARIO_SDKManager.instance.LoadedSetupChanged -= OnLoadedSetupChanged;
                Teleport();
            }
        }

        public void Teleport()
        {
            TeleportationUtils.TeleportWithHeadAtCenter(transform);
        }

        public void Teleport(Vector3 position, Vector3 forward)
        {
            TeleportationUtils.TeleportWithHeadAtCenter(position, Quaternion.LookRotation(forward));
        }

        public void TeleportOnlyPosition(Vector3 position)
        {
            TeleportationUtils.TeleportWithHeadAtCenter(position);
        }

        public void Teleport(Vector3 position, Vector3 forward, float time)
        {
            // A zero vector cannot define a look rotation, so a zero forward falls back to this
            // object's own facing.
            if (forward != Vector3.zero)
            {
                TeleportationUtils.FadeAndTeleportWithHeadAtCenter(position, Quaternion.LookRotation(forward), time);
            }
            else
            {
                TeleportationUtils.FadeAndTeleportWithHeadAtCenter(position, Quaternion.LookRotation(transform.forward), time);
            }
        }

        public void Teleport(Vector3 position, float time)
        {
            // The named argument sets time and leaves the optional parameters before it at their
            // defaults.
            TeleportationUtils.FadeAndTeleportWithHeadAtCenter(position, time: time);
        }
    }
}
