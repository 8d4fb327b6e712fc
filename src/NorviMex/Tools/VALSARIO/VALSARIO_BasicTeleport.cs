using UnityEngine;

namespace NorviMex.Tools.VALSARIO
{
    /// <summary>
    /// Takes the player to a destination: the loaded play area moves so that the head stands over it.
    /// Registered in VALSARIO_ObjectCache while enabled, so that others can follow its teleports.
    /// </summary>
    public class VALSARIO_BasicTeleport : MonoBehaviour
    {
        public event DestinationMarkerEventHandler Teleporting;
        public event DestinationMarkerEventHandler Teleported;

        protected virtual void OnEnable()
        {
            VALSARIO_ObjectCache.registeredTeleporters.Add(this);
        }

        protected virtual void OnDisable()
        {
            VALSARIO_ObjectCache.registeredTeleporters.Remove(this);
        }

        /// <summary>
        /// Puts the head over the destination, the play area's floor at its height.
        /// </summary>
        public virtual void Teleport(Vector3 destinationPosition)
        {
            VALSARIO_SDKSetup setup = VALSARIO_SDKManager.GetLoadedSDKSetup();
            if (setup == null)
            {
                return;
            }
            var e = new DestinationMarkerEventArgs { destinationPosition = destinationPosition };
            Teleporting?.Invoke(this, e);

            Transform playArea = setup.actualBoundaries.transform;
            Vector3 headOffset = setup.actualHeadset.transform.position - playArea.position;
            headOffset.y = 0f;
            playArea.position = destinationPosition - headOffset;

            Teleported?.Invoke(this, e);
        }
    }
}
