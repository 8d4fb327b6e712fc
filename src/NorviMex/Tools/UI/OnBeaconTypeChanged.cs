/*
 * Event carrying a beacon type under a fixed key; the parameterless form, used when adding or
 * removing listeners, defaults to NoUI.
 */
using NorviMex.Tools.Core.Event;

namespace NorviMex.Tools.UI
{
    public class OnBeaconTypeChanged : CoreEvent
    {
        private const string _key = "OnBeaconTypeChanged";
        public BeaconType beaconType;

        public OnBeaconTypeChanged() : base()
        {
            beaconType = BeaconType.NoUI;
        }

        public OnBeaconTypeChanged(BeaconType beaconType) : base()
        {
            this.beaconType = beaconType;
        }

        public override string GetKey()
        {
            return _key;
        }
    }
}
