/*
 * The body POST_Monitoring sends to report a use: device, product, licence, report kind and build
 * message.
 */
using System;

namespace NorviMex.Sauron.RightsManagement
{
    [Serializable]
    public struct MonitoringData
    {
        public string deviceId;
        public int productId;
        public int licenceId;
        public string licenceType;
        public string monitoringType;
        public string buildMessage;
    }
}
