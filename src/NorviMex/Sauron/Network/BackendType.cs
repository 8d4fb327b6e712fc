namespace NorviMex.Sauron.Network
{
    /// <summary>
    /// Types of the backend
    /// Each backend serves a particular goal :
    /// - It is possible to meet a bug that has never been detected before on prod, so a dev or preprod server
    /// is useful to troubleshoot them
    /// - It is possible to moderate the traffic of the requests sent to the server, so privilege only an instance
    /// on the internet and send the other ones on the local servers
    /// - We may need to update the database on the server to handle new information. In this case, 
    /// it is better to do it on the preprod server to insure it does not break anything.
    /// </summary>
    public enum BackendType
    {
        Prod,       // Productive backend, contains all the user accounts and content, to be used in commercial product
        Dev,        // Used in the internal development phase
        Preprod,    // To be used in closed beta, or for testing framework in depth 
        Local,      // When using local testing, ex: using xampp on the computer
    }
}
