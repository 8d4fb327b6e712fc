using NorviMex.Sauron.Network.Command;

namespace NorviMex.Sauron.RightsManagement
{
    /// <summary>
    /// Report a use of the product to the backend
    /// </summary>
    public class POST_Monitoring : PostCommand<MonitoringData, bool>
    {
        public POST_Monitoring(MonitoringData input) : base(input)
        {
        }

        public override string RequestURL => "drm/monitoring";
    }
}
