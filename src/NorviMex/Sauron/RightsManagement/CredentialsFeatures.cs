namespace NorviMex.Sauron.RightsManagement
{
    /// <summary>
    /// What the credentials UI offers besides signing in
    /// </summary>
    public enum CredentialsFeatures
    {
        NoPasswordRecovery
    }
}
