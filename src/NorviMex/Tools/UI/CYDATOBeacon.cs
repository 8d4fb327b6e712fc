/*
 * Publishes the scene's UI layout: two frame ends after Start, each beacon stores its type in the
 * static CurrentBeaconType and raises OnBeaconTypeChanged. The default stays Launcher until then.
 */
using System.Collections;
using UnityEngine;
using NorviMex.Tools.Core.Event;

namespace NorviMex.Tools.UI
{
    public class CYDATOBeacon : MonoBehaviour
    {
        public static BeaconType CurrentBeaconType = BeaconType.Launcher;

        public BeaconType beaconType;

        private IEnumerator Start()
        {
            yield return new WaitForEndOfFrame();
            yield return new WaitForEndOfFrame();
            ChangeBeaconType(beaconType);
        }

        public static void ChangeBeaconType(BeaconType beaconType)
        {
            CurrentBeaconType = beaconType;
            Get.Event.Trigger(new OnBeaconTypeChanged(beaconType));
        }
    }
}
