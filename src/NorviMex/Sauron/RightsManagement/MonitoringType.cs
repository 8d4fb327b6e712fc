namespace NorviMex.Sauron.RightsManagement
{
    /// <summary>
    /// Kinds of report sent with <see cref="POST_Monitoring"/>
    /// </summary>
    public enum MonitoringType
    {
        RumLog
    }
}
