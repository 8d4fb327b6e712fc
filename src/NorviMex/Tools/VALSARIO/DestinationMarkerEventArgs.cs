using UnityEngine;

namespace NorviMex.Tools.VALSARIO
{
    public delegate void DestinationMarkerEventHandler(object sender, DestinationMarkerEventArgs e);

    /// <summary>
    /// A destination the player is taken to.
    /// </summary>
    public struct DestinationMarkerEventArgs
    {
        public Vector3 destinationPosition;
    }
}
